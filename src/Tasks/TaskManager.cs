/*
 * Runs configured background jobs. Start reads each add element under DalroNia/Tasks, creates its
 * ITask type, and schedules it on a System.Threading.Timer that fires at the interval given by the
 * seconds attribute, 60 when absent. Each timer calls a TaskRunner, which passes the task its own
 * config node, drops a tick while the previous run is still going, and logs failures. The manager
 * is a process-wide singleton, and the started flag checked under a lock makes repeated Start
 * calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;

using DalroNia.Configuration;

namespace DalroNia.Tasks
{
    /// <summary>
    /// 任务管理器：站点启动时（Application_Start）读取 PRIBENIX.config 的 DalroNia/Tasks 节，
    /// 对每个 &lt;add name="" type="" seconds="" /&gt; 按其间隔（秒）在后台定时执行
    /// </summary>
    public class TaskManager
    {
        /// <summary>
        /// Created when the class is first used, so Instance needs no locking.
        /// </summary>
        private static readonly TaskManager _instance = new TaskManager();
        /// <summary>
        /// Holding the timers here keeps them reachable; an unreferenced System.Threading.Timer can
        /// be garbage collected and stop firing.
        /// </summary>
        private readonly List<Timer> timers = new List<Timer>();
        private readonly object sync = new object();
        private bool started = false;

        private TaskManager()
        {
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        public static TaskManager Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 启动配置的所有任务（只启动一次）
        /// </summary>
        public void Start()
        {
            lock (sync)
            {
                if (started)
                    return;
                // Set before the section is read, so if a later line throws, Start is not retried
                // and any timers already added keep running.
                started = true;

                XmlNode tasksSection = PRIBENIXConfig.Instance().GetConfigSection("DalroNia/Tasks");
                if (tasksSection == null)
                    return;

                foreach (XmlNode taskNode in tasksSection.ChildNodes)
                {
                    if (taskNode.NodeType != XmlNodeType.Element || taskNode.Name != "add")
                        continue;

                    // Errors resolving or creating a type throw out of Start, which stops
                    // scheduling for this entry and all later ones.
                    string attribType = taskNode.Attributes["type"].Value;
                    Type taskType = Type.GetType(attribType);
                    if (taskType == null)
                        throw new Exception(attribType + " does not exist");

                    ITask task = Activator.CreateInstance(taskType) as ITask;
                    if (task == null)
                        throw new Exception(attribType + " does not implement ITask or is not configured correctly");

                    // Default interval in seconds when the attribute is absent.
                    int seconds = 60;
                    XmlAttribute secondsAttribute = taskNode.Attributes["seconds"];
                    if (secondsAttribute != null)
                        int.TryParse(secondsAttribute.Value, out seconds);

                    TaskRunner runner = new TaskRunner(task, taskNode);
                    // Due time and period are both seconds * 1000 ms, so the first run waits one
                    // full interval: seconds="300" runs the task 300000 ms after Start and every
                    // 300000 ms after that. Callbacks run on thread-pool threads.
                    timers.Add(new Timer(runner.Run, null, seconds * 1000, seconds * 1000));
                }
            }
        }

        /// <summary>
        /// 执行一个任务；上次执行未结束时跳过本次，异常写入日志而不中断定时器
        /// </summary>
        private class TaskRunner
        {
            private readonly ITask task;
            private readonly XmlNode node;
            /// <summary>
            /// 1 while Execute is in progress and 0 otherwise; changed only through Interlocked, so
            /// overlapping timer callbacks see a consistent value.
            /// </summary>
            private int running = 0;

            public TaskRunner(ITask task, XmlNode node)
            {
                this.task = task;
                this.node = node;
            }

            public void Run(object state)
            {
                // Atomically sets the flag and returns its old value; an old value of 1 means
                // another callback is still running, so this tick is dropped rather than queued.
                if (Interlocked.Exchange(ref running, 1) == 1)
                    return;
                try
                {
                    task.Execute(node);
                }
                catch (Exception ex)
                {
                    // Catching here keeps an exception from escaping the timer callback, where it
                    // would end the process; the log line uses the name attribute, or an empty
                    // string when it is missing.
                    log4net.LogManager.GetLogger(typeof(TaskManager)).Error("Task " + (node.Attributes["name"] != null ? node.Attributes["name"].Value : string.Empty) + " failed", ex);
                }
                finally
                {
                    // Reset in finally, so a failed run does not block every later tick.
                    Interlocked.Exchange(ref running, 0);
                }
            }
        }
    }
}
