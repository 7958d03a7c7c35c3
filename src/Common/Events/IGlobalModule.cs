using System.Xml;

namespace DalroNia.Common
{
    /// <summary>
    /// 全局事件模块：在 PRIBENIX.config 的 DalroNia/GlobalModules 中注册
    /// </summary>
    public interface IGlobalModule
    {
        /// <summary>
        /// 初始化模块，订阅全局事件
        /// </summary>
        void Init(GlobalEventManager em, XmlNode node);
    }
}
