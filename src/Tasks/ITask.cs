using System.Xml;

namespace DalroNia.Tasks
{
    /// <summary>
    /// 定时任务：由 TaskManager 按 PRIBENIX.config 中 Tasks 节配置的间隔执行
    /// </summary>
    public interface ITask
    {
        /// <summary>
        /// 执行任务
        /// </summary>
        /// <param name="node">该任务在 PRIBENIX.config 中的配置节点（可读取其属性，如 count）</param>
        void Execute(XmlNode node);
    }
}
