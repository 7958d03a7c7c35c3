/*
 * Channel data that RssDocument.ToXml writes; a null Items list writes no items, and a null or
 * empty Generator omits that element.
 */
using System.Collections.Generic;

namespace DalroNia.Rss
{
    /// <summary>
    /// RSS 频道
    /// </summary>
    public class RssChannel
    {
        public string Title { get; set; }

        public string Link { get; set; }

        public string Description { get; set; }

        public string Generator { get; set; }

        public List<RssItem> Items { get; set; }
    }
}
