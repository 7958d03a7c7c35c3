using System.Xml.Linq;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛事件模块（在 PRIBENIX.config 的 DalroNia/ForumModules 中注册）
    /// </summary>
    public interface IForumModule
    {
        /// <summary>
        /// Receives the module's config node. Implementations subscribe to eventManager events
        /// here.
        /// </summary>
        void Init(ForumEventManager eventManager, XElement node);
    }
}
