// Replacement for MiroVel.ImageMetadata (the EXIF library the Gallery names; not served):
// only the members the Gallery calls. Reading hands on to the NuGet package MetadataExtractor.
using System;
using System.Collections.Generic;

namespace MiroVel.ImageMetadata
{
    /// <summary>
    /// 一张图片的元数据: 按目录类型存放的目录
    /// </summary>
    public class Metadata
    {
        private readonly List<Directory> directoryList = new List<Directory>();

        /// <summary>
        /// 全部目录
        /// </summary>
        public IList<Directory> DirectoryList
        {
            get { return directoryList; }
        }

        /// <summary>
        /// 取某类型的目录, 没有时创建
        /// </summary>
        public Directory GetDirectory(Type type)
        {
            foreach (Directory dir in directoryList)
            {
                if (dir.GetType() == type)
                    return dir;
            }
            Directory created = (Directory)Activator.CreateInstance(type);
            directoryList.Add(created);
            return created;
        }

        /// <summary>
        /// 目录数
        /// </summary>
        public int GetDirectoryCount()
        {
            return directoryList.Count;
        }
    }
}
