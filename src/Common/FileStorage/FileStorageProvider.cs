/*
 * Reads, writes and deletes files on the server's disk, resolving each path the caller gives
 * through GetPath. The parameterless Instance returns one shared store with no root, so callers
 * pass full virtual (~/...) or physical paths. Instance(name) returns a store rooted at
 * ~/Uploads/{name}, created once per name and then reused. Files come back as FileSystemFile
 * objects, and GetDirectlyUrl builds the matching browser URL from the same root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.Hosting;

using DalroNia.Utils;

namespace DalroNia.Common
{
    /// <summary>
    /// 文件存储：把文件保存在服务器的文件系统中。路径可以是虚拟路径（~/...）或物理路径
    /// </summary>
    public class FileStorageProvider
    {
        private static readonly FileStorageProvider _instance = new FileStorageProvider(string.Empty);
        private static readonly Dictionary<string, FileStorageProvider> namedInstances = new Dictionary<string, FileStorageProvider>();

        /// <summary>
        /// 存储的根目录（虚拟路径），默认存储为空：路径由调用者给出
        /// </summary>
        private readonly string rootPath;

        private FileStorageProvider(string rootPath)
        {
            this.rootPath = rootPath;
        }

        public static FileStorageProvider Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 按名称获取存储：文件存放在 ~/Uploads/{名称}/ 下，目录为相对路径
        /// </summary>
        public static FileStorageProvider Instance(string storageProviderName)
        {
            // The lock guards the shared dictionary, so concurrent first requests for one name
            // still end up with a single instance.
            lock (namedInstances)
            {
                FileStorageProvider provider;
                if (!namedInstances.TryGetValue(storageProviderName, out provider))
                {
                    provider = new FileStorageProvider("~/Uploads/" + storageProviderName);
                    namedInstances[storageProviderName] = provider;
                }
                return provider;
            }
        }

        private string GetPath(string path)
        {
            // For a rooted store, backslashes become slashes before joining: root
            // ~/Uploads/Avatars with "12\a.jpg" gives ~/Uploads/Avatars/12/a.jpg, which is then
            // mapped to a physical path. The unrooted store passes the path through unchanged.
            return ToPhysicalPath(string.IsNullOrEmpty(rootPath) ? path : rootPath + "/" + path.Replace('\\', '/'));
        }

        /// <summary>
        /// 添加或更新文件
        /// </summary>
        public IFile AddOrUpdateFile(string directory, string fileName, Stream contentStream)
        {
            return AddUpdateFile(directory, fileName, contentStream);
        }

        /// <summary>
        /// 获取文件的直接访问地址
        /// </summary>
        public string GetDirectlyUrl(string directory, string fileName, DateTime lastModified)
        {
            string relativePath = Path.Combine(directory, fileName).Replace('\\', '/');
            // VirtualPathUtility.ToAbsolute expects an app-relative or rooted path, which rooted
            // stores always supply; for the default store this relies on the caller's directory
            // starting with ~ or /.
            string url = VirtualPathUtility.ToAbsolute(string.IsNullOrEmpty(rootPath) ? relativePath : rootPath + "/" + relativePath);
            // Appending the write time in ticks gives a new URL after every change, so browser
            // caches miss; DateTime.MinValue leaves the URL bare.
            return lastModified == DateTime.MinValue ? url : url + "?lm=" + lastModified.Ticks;
        }

        #region 文件

        /// <summary>
        /// 添加或更新文件（流从当前位置起写入），返回写入的文件
        /// </summary>
        public IFile AddUpdateFile(string directory, string fileName, Stream contentStream)
        {
            AddUpdateFile(Path.Combine(directory, fileName), contentStream);
            // Returns null when the stream was null and no file existed before, because nothing
            // was written and GetFile finds no file.
            return GetFile(directory, fileName);
        }

        /// <summary>
        /// 添加或更新文件（流从当前位置起写入）
        /// </summary>
        public void AddUpdateFile(string fullFilePath, Stream contentStream)
        {
            if (contentStream == null)
                return;

            string path = GetPath(fullFilePath);
            string directory = Path.GetDirectoryName(path);
            // Creates every missing directory level first; CreateDirectory does nothing when the
            // directory already exists.
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);

            // Seekable streams are rewound and copied whole; only non-seekable streams are copied
            // from their current position.
            if (contentStream.CanSeek)
                contentStream.Position = 0;
            // FileMode.Create truncates an existing file, so an update replaces all of the old
            // content.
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
            string path = GetPath(fullFilePath);
            if (System.IO.File.Exists(path))
                System.IO.File.Delete(path);
        }

        /// <summary>
        /// 获取文件，不存在时返回null
        /// </summary>
        public IFile GetFile(string directory, string fileName)
        {
            string path = GetPath(Path.Combine(directory, fileName));
            if (!System.IO.File.Exists(path))
                return null;
            return new FileSystemFile(path);
        }

        #endregion

        #region 目录

        /// <summary>
        /// 删除目录及其中的文件
        /// </summary>
        public void DeleteDirectory(string directory)
        {
            string path = GetPath(directory);
            // The true flag removes the directory with all its files and subdirectories; a missing
            // directory is ignored.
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
            // Only paths starting with ~ are mapped; anything else is taken to be physical
            // already.
            if (!string.IsNullOrEmpty(path) && path.StartsWith("~"))
                return HostingEnvironment.MapPath(path);
            return path;
        }
    }
}
