using System;
using System.Xml;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 书签系统配置项
    /// </summary>
    public class BookmarkConfiguration : ApplicationConfiguration
    {
        public BookmarkConfiguration() : base() 
        {
        }

        #region Instance

        /// <summary>
        /// Passed to the base Instance(Type, bool) so the result can be cast back to this subclass.
        /// </summary>
        private static readonly Type thisType = typeof(BookmarkConfiguration);

        /// <summary>
        /// Get BookmarkConfiguration instance from cache or ConfigurationManager
        /// </summary>
        /// <returns>BookmarkConfiguration</returns>
        public static BookmarkConfiguration GetConfig()
        {
            return GetConfig(true);
        }

        /// <summary>
        /// Hides the base Instance() so callers get a BookmarkConfiguration. It behaves the same as
        /// GetConfig().
        /// </summary>
        new public static BookmarkConfiguration Instance()
        {
            return GetConfig(true);
        }

        /// <summary>
        /// Get BookmarkConfiguration instance from cache or ConfigurationManager
        /// </summary>
        /// <param name="useCache">Get from cache or directly from configManager</param>
        /// <returns>BookmarkConfiguration</returns>
        public static BookmarkConfiguration GetConfig(bool useCache)
        {
            // The "as" cast yields null if the base returns an object of another type.
            return Instance(thisType, useCache) as BookmarkConfiguration;
        }

        #endregion

        #region private Members

        /// <summary>
        /// These are the defaults when the config node lacks an attribute. Initialize never reads
        /// the RSS cache window, so it always stays 90 unless set in code.
        /// </summary>
        private int _rssCacheWindowInSeconds = 90;
        private int _rssDefaultThreadsPerFeed = 15;
        private int aggregatePostCount = 25;
        private int _siteCategoryLevel = 1;
        #endregion

        #region public properties

        /// <summary>
        /// Gets the amount of time to cache all RSS feeds.  A way to increase app performance when doing 
        // RSS feed consumption
        /// </summary>
        public int RssCacheWindowInSeconds
        {
            get { return _rssCacheWindowInSeconds; }
            set { _rssCacheWindowInSeconds = value; }
        }

        /// <summary>
        /// Gets the default threads per feed that are retrieved from RSS feed when Most Active is displayed
        /// </summary>
        public int RssDefaultThreadsPerFeed
        {
            get { return _rssDefaultThreadsPerFeed; }
            set { _rssDefaultThreadsPerFeed = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating how many posts should be displayed by the aggregate rss control Default=25. MaximumPosts property.
        /// </summary>
        /// <value>The aggregate post count.</value>
        public int AggregatePostCount
        {
            get { return aggregatePostCount; }
            set { aggregatePostCount = value; }
        }

        public int SiteCategoryLevel
        {
            get { return _siteCategoryLevel; }
            set { _siteCategoryLevel = value; }
        }

        #endregion

        #region Overrides

        protected override string ConfigSection
        {
            // Path of the configuration section this class is loaded from.
            get { return "DalroNia/Bookmark"; }
        }

        protected override void Initialize(XmlNode node)
        {
            // Base settings are read first, then the attributes below override the field defaults.
            base.Initialize(node);

            // With no node, every default stays. An attribute that is present but not an integer
            // sets its field to 0, not back to the default, because TryParse writes 0 to its out
            // argument on failure.
            if (node != null)
            {
                //get the attributes for the nodes
                XmlAttributeCollection nodeAttributes = node.Attributes;
                
                //override the config values with the custom attribute settings from the web.config HOST
                if (nodeAttributes["aggregatePostCount"] != null)
                    int.TryParse(nodeAttributes["aggregatePostCount"].Value, out aggregatePostCount);
                
                XmlAttribute rssDefaultThreadsPerFeed = nodeAttributes["rssDefaultThreadsPerFeed"];
                if (rssDefaultThreadsPerFeed != null)
                    int.TryParse(nodeAttributes["rssDefaultThreadsPerFeed"].Value, out _rssDefaultThreadsPerFeed);

                if (nodeAttributes["siteCategoryLevel"] != null)
                    int.TryParse(nodeAttributes["siteCategoryLevel"].Value, out _siteCategoryLevel);
            }
        }

        #endregion

        #region Provider Configurations

        /// <summary>
        /// Same ID as ApplicationIDsExtensions.Bookmark.
        /// </summary>
        public override int ApplicationID { get { return ApplicationIDs.Instance().Bookmark(); } }

        #endregion
    }
}
