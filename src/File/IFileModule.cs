using System.Xml.Linq;

namespace DalroNia.File
{
    /// <summary>
    /// 文件事件模块：在 PRIBENIX.config 的 DalroNia/FileModules 中注册
    /// </summary>
    public interface IFileModule
    {
        /// <summary>
        /// 初始化模块，订阅文件事件
        /// </summary>
        void Init(FileEventManager em, XElement node);
    }
}
