/*
 * Scheduled task that reads an optional "count" attribute from its config node (default 1000) and
 * passes it to IndexQueuedThreads. A value that fails to parse leaves count at 0.
 */
using System.Xml;
using DalroNia.Tasks;

namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// 定时把索引队列中的日志写入内容索引（PRIBENIX.config 的 Tasks 中注册）
    /// </summary>
    public class BlogIndexTask : ITask
    {
        private int count = 1000;

        public void Execute(XmlNode node)
        {
            XmlAttribute attributeCount = node == null ? null : node.Attributes["count"];
            if (attributeCount != null)
                int.TryParse(attributeCount.Value, out count);

            BlogSearchManager.Instance().IndexQueuedThreads(count);
        }
    }
}
