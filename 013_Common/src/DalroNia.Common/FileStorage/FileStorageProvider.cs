using System.IO;
using System.Web.Hosting;

namespace DalroNia.Common
{
    /// <summary>
    /// 文件存储：把文件保存在服务器的文件系统中。路径可以是虚拟路径（~/...）或物理路径
    /// </summary>
    public class FileStorageProvider
    {
        private static readonly FileStorageProvider _instance = new FileStorageProvider();

        private FileStorageProvider()
        {
        }

        public static FileStorageProvider Instance()
        {
            return _instance;
        }

        #region 文件

        /// <summary>
        /// 添加或更新文件（流从当前位置起写入），返回写入的文件
        /// </summary>
        public IFile AddUpdateFile(string directory, string fileName, Stream contentStream)
        {
            AddUpdateFile(Path.Combine(directory, fileName), contentStream);
            return GetFile(directory, fileName);
        }

        /// <summary>
        /// 添加或更新文件（流从当前位置起写入）
        /// </summary>
        public void AddUpdateFile(string fullFilePath, Stream contentStream)
        {
            if (contentStream == null)
                return;

            string path = ToPhysicalPath(fullFilePath);
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);

            if (contentStream.CanSeek)
                contentStream.Position = 0;
            using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                contentStream.CopyTo(fileStream);
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        public void Delete(string directory, string fileName)
        {
            Delete(Path.Combine(directory, fileName));
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        public void Delete(string fullFilePath)
        {
            string path = ToPhysicalPath(fullFilePath);
            if (System.IO.File.Exists(path))
                System.IO.File.Delete(path);
        }

        /// <summary>
        /// 获取文件，不存在时返回null
        /// </summary>
        public IFile GetFile(string directory, string fileName)
        {
            string path = ToPhysicalPath(Path.Combine(directory, fileName));
            if (!System.IO.File.Exists(path))
                return null;
            return new LocalFile(path);
        }

        #endregion

        #region 目录

        /// <summary>
        /// 删除目录及其中的文件
        /// </summary>
        public void DeleteDirectory(string directory)
        {
            string path = ToPhysicalPath(directory);
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }

        /// <summary>
        /// 把各级目录名连接成相对目录
        /// </summary>
        public string MakeDirectory(params string[] directoryNames)
        {
            return Path.Combine(directoryNames);
        }

        #endregion

        /// <summary>
        /// 虚拟路径（~/...）转为物理路径，其它路径即为物理路径
        /// </summary>
        private static string ToPhysicalPath(string path)
        {
            if (!string.IsNullOrEmpty(path) && path.StartsWith("~"))
                return HostingEnvironment.MapPath(path);
            return path;
        }

        /// <summary>
        /// 文件系统中的文件
        /// </summary>
        private class LocalFile : IFile
        {
            private readonly string path;

            public LocalFile(string path)
            {
                this.path = path;
            }

            public Stream OpenReadStream()
            {
                return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
        }
    }
}
