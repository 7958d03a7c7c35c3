using System.Xml;

namespace DalroNia.MiniBlog
{
    /// <summary>
    /// 迷你博客事件模块（PRIBENIX.config 的 MiniBlog/eventExtensionModules 中注册）
    /// </summary>
    public interface IMiniBlogModule
    {
        /// <summary>
        /// Gets the event manager and the module's configuration XML node.
        /// </summary>
        void Init(MiniBlogEventManager em, XmlNode node);
    }
}
