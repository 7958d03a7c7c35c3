namespace DalroNia.Rss
{
    /// <summary>
    /// RSS 项的 guid
    /// </summary>
    public class RssGuid
    {
        /// <summary>
        /// When true, Text is itself the item's permanent URL.
        /// </summary>
        public bool IsPermaLink { get; set; }

        public string Text { get; set; }
    }
}
