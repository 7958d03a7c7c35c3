/*
 * Immutable snapshot of a generated feed: the constructor sets the last-modified time, ETag and
 * XML once, and the private setters keep them from changing afterward.
 */
using System;

namespace DalroNia.Rss
{
    /// <summary>
    /// 缓存的 RSS 输出（最后修改时间、ETag 及 XML）
    /// </summary>
    [Serializable]
    public class CachedFeed
    {
        public CachedFeed(DateTime lastModified, string etag, string xml)
        {
            LastModified = lastModified;
            Etag = etag;
            Xml = xml;
        }

        public DateTime LastModified { get; private set; }

        public string Etag { get; private set; }

        public string Xml { get; private set; }
    }
}
