using System;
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

        /// <summary>
        /// 最后修改时间
        /// </summary>
        DateTime LastModified { get; }

        /// <summary>
        /// 文件大小（字节）
        /// </summary>
        int ContentLength { get; }
    }
}
