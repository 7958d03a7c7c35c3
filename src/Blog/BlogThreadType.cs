/*
 * Serializable pair of ID and name for a blog post type.
 */
using System;

namespace DalroNia.Blog
{
    /// <summary>
    /// 日志类型
    /// </summary>
    [Serializable]
    public class BlogThreadType
    {
        public int TypeID { get; set; }

        public string TypeName { get; set; }
    }
}
