namespace DalroNia.Common
{
    /// <summary>
    /// 一个对象在计数队列中累计的浏览数
    /// </summary>
    public class CountObject
    {
        /// <summary>
        /// 网页浏览数
        /// </summary>
        public int WebViewCount { get; set; }

        /// <summary>
        /// RSS浏览数
        /// </summary>
        public int RssViewCount { get; set; }
    }
}
