/*
 * Serializable record of a visitor's footprint on a blog post: the user, the author name, the post
 * and when it was created.
 */
using System;

namespace DalroNia.Blog
{
    /// <summary>
    /// 日志的访客足迹
    /// </summary>
    [Serializable]
    public class FootPrint
    {
        public int FootPrintID { get; set; }

        public int UserID { get; set; }

        public string Author { get; set; }

        public int ThreadID { get; set; }

        public DateTime DateCreated { get; set; }
    }
}
