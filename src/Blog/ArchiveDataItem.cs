/*
 * Serializable pair holding a date and the number of blog posts counted for it.
 */
using System;

namespace DalroNia.Blog
{
    /// <summary>
    /// 日志归档统计项（日期及该期间的日志数）
    /// </summary>
    [Serializable]
    public class ArchiveDataItem
    {
        public DateTime Date { get; set; }

        public int Count { get; set; }
    }
}
