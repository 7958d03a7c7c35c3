using System.Xml.Linq;

namespace DalroNia.Event
{
    /// <summary>
    /// 活动事件模块：在 PRIBENIX.config 的 DalroNia/EventModules 中注册
    /// </summary>
    public interface IEventModule
    {
        /// <summary>
        /// 初始化模块，订阅活动事件
        /// </summary>
        void Init(EventEventManager em, XElement node);
    }
}
