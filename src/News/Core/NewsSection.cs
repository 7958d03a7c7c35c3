/*
 * Serializable news section identified only by its SectionID.
 */
using System;

namespace DalroNia.News
{
    /// <summary>
    /// 新闻栏目
    /// </summary>
    [Serializable]
    public class NewsSection
    {
        public int SectionID { get; set; }
    }
}
