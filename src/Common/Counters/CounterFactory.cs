/*
 * Keeps one Counter per type, keyed by its FullName, created on first request and shared after
 * that; ExecQueues drains every registered counter and sums the item counts they report.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DalroNia.Common
{
    /// <summary>
    /// 计数器工厂：每种计数器一个实例
    /// </summary>
    public static class CounterFactory
    {
        private static readonly Dictionary<string, Counter> counters = new Dictionary<string, Counter>();

        /// <summary>
        /// 获取计数器实例（首次获取时创建）
        /// </summary>
        public static Counter GetCounter(Type counterType)
        {
            lock (counters)
            {
                Counter counter;
                if (counters.TryGetValue(counterType.FullName, out counter))
                    return counter;

                // A constructor that takes the dictionary lets the counter register itself under
                // its own key; otherwise the parameterless constructor is used and the factory
                // stores the instance.
                ConstructorInfo registeringConstructor = counterType.GetConstructor(new Type[] { typeof(Dictionary<string, Counter>) });
                if (registeringConstructor != null)
                    registeringConstructor.Invoke(new object[] { counters });
                else
                    counters[counterType.FullName] = (Counter)Activator.CreateInstance(counterType);
                return counters[counterType.FullName];
            }
        }

        /// <summary>
        /// 对象的某类计数加1
        /// </summary>
        public static void IncreaseCount<T>(IncreasableCountTypes countType, int itemID) where T : Counter
        {
            // The counter is created on first use.
            GetCounter(typeof(T)).IncreaseCount(countType, itemID);
        }

        /// <summary>
        /// 把所有计数器的队列写入数据库，返回处理的对象数
        /// </summary>
        public static int ExecQueues()
        {
            List<Counter> all;
            lock (counters)
            {
                // The snapshot is taken under the lock and ExecQueue runs outside it, so writing
                // the queues doesn't block GetCounter calls.
                all = new List<Counter>(counters.Values);
            }
            int count = 0;
            foreach (Counter counter in all)
                count += counter.ExecQueue();
            return count;
        }
    }
}
