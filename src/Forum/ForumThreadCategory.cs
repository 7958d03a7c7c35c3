/*
 * Holds one thread category inside a section, with its name, description, display order and thread
 * count, as a serializable data object.
 */
using System;

namespace DalroNia.Forum
{
    /// <summary>
    /// 版块内的主题分类
    /// </summary>
    [Serializable]
    public class ForumThreadCategory
    {
        public int CategoryID { get; set; }

        public int SectionID { get; set; }

        public string CategoryName { get; set; }

        public string CategoryDescription { get; set; }

        public int DisplayOrder { get; set; }

        public int ThreadCount { get; set; }
    }
}
