using System.Xml.Linq;

namespace DalroNia.Club
{
    /// <summary>
    /// 群组事件模块（在 PRIBENIX.config 的 DalroNia/ClubModules 中注册）
    /// </summary>
    public interface IClubModule
    {
        /// <summary>
        /// Gets the event manager to attach handlers to, and its configuration node.
        /// </summary>
        void Init(ClubEventManager em, XElement node);
    }
}
