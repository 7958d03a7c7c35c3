/*
 * Scheduled task that ignores its config node and flushes all pending counter queues on every run.
 */
using System.Xml;

using DalroNia.Common;

namespace DalroNia.Tasks
{
    /// <summary>
    /// 把各计数器在内存中累加的计数写入数据库
    /// </summary>
    public class CountersTask : ITask
    {
        public void Execute(XmlNode node)
        {
            CounterFactory.ExecQueues();
        }
    }
}
