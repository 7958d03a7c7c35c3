using System.Xml.Linq;

namespace DalroNia.Blog
{
    /// <summary>
    /// 博客事件模块（在 PRIBENIX.config 的 BlogEventExtensionModules 中注册）
    /// </summary>
    public interface IBlogModule
    {
        /// <summary>
        /// Implementations attach their handlers to the manager's events here.
        /// </summary>
        void Init(BlogEventManager em, XElement node);
    }
}
