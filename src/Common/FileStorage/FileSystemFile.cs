/*
 * Wraps a physical file path as an IFile, reading the size and write time from disk on each access
 * instead of caching them.
 */
using System;
using System.IO;

namespace DalroNia.Common
{
    /// <summary>
    /// 文件系统中的文件
    /// </summary>
    public class FileSystemFile : IFile
    {
        private readonly string fullLocalPath;

        public FileSystemFile(string fullLocalPath)
        {
            this.fullLocalPath = fullLocalPath;
        }

        /// <summary>
        /// 文件的物理路径
        /// </summary>
        public string FullLocalPath
        {
            get { return fullLocalPath; }
        }

        public DateTime LastModified
        {
            get { return System.IO.File.GetLastWriteTime(fullLocalPath); }
        }

        public int ContentLength
        {
            get { return (int)new FileInfo(fullLocalPath).Length; }
        }

        public Stream OpenReadStream()
        {
            // FileShare.Read lets other readers open the file at the same time; the caller owns
            // the returned stream and disposes it.
            return new FileStream(fullLocalPath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
    }
}
