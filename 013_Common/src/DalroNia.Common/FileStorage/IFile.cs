using System.IO;

namespace DalroNia.Common
{
    /// <summary>
    /// 文件存储中的一个文件
    /// </summary>
    public interface IFile
    {
        /// <summary>
        /// 以只读方式打开文件流
        /// </summary>
        Stream OpenReadStream();
    }
}
