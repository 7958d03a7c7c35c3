using System.Xml.Linq;

namespace DalroNia.Common
{
    /// <summary>
    /// 服务事件模块：在 PRIBENIX.config 的 DalroNia/ServiceModules 中注册
    /// </summary>
    public interface IServiceModule
    {
        /// <summary>
        /// 初始化模块，订阅服务事件
        /// </summary>
        void Init(ServiceEventManager em, XElement node);
    }
}
