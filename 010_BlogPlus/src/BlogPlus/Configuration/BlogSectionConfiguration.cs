using System.Xml;
using DalroNia.Configuration;

namespace DalroNia.Blog
{
    /// <summary>
    /// 博客配置（PRIBENIX.config 的 DalroNia/Weblog 节点；同 WeblogConfiguration 的设置，另加每页日志数与评论数）
    /// </summary>
    public class BlogSectionConfiguration : ApplicationConfiguration
    {
        public BlogSectionConfiguration()
        {
        }

        #region Instance

        public static BlogSectionConfiguration Instance()
        {
            return ApplicationConfiguration.Instance(typeof(BlogSectionConfiguration), true) as BlogSectionConfiguration;
        }

        #endregion

        public override int ApplicationID
        {
            get { return ApplicationIDs.Instance().Blog(); }
        }

        protected override string ConfigSection
        {
            get { return "DalroNia/Weblog"; }
        }

        #region Settings

        private bool enableAutoCreate = true;

        /// <summary>
        /// 是否为新用户自动创建博客
        /// </summary>
        public bool EnableAutoCreate
        {
            get { return enableAutoCreate; }
        }

        private int threadsPerPage = 20;

        public int ThreadsPerPage
        {
            get { return threadsPerPage; }
        }

        private int commentsPerPage = 20;

        public int CommentsPerPage
        {
            get { return commentsPerPage; }
        }

        private int rssDefaultThreadsPerFeed = 15;

        public int RssDefaultThreadsPerFeed
        {
            get { return rssDefaultThreadsPerFeed; }
        }

        private int rssCacheWindowInSeconds = 120;

        public int RssCacheWindowInSeconds
        {
            get { return rssCacheWindowInSeconds; }
        }

        private int aggregatePostSize = 250;

        public int AggregatePostSize
        {
            get { return aggregatePostSize; }
        }

        private bool truncateAggregatePost = true;

        public bool TruncateAggregatePost
        {
            get { return truncateAggregatePost; }
        }

        #endregion

        protected override void Initialize(XmlNode node)
        {
            base.Initialize(node);
            if (node == null || node.Attributes == null)
                return;
            XmlAttributeCollection attributes = node.Attributes;
            if (attributes["enableAutoCreate"] != null)
                bool.TryParse(attributes["enableAutoCreate"].Value, out enableAutoCreate);
            if (attributes["threadsPerPage"] != null)
                int.TryParse(attributes["threadsPerPage"].Value, out threadsPerPage);
            if (attributes["commentsPerPage"] != null)
                int.TryParse(attributes["commentsPerPage"].Value, out commentsPerPage);
            if (attributes["rssDefaultThreadsPerFeed"] != null)
                int.TryParse(attributes["rssDefaultThreadsPerFeed"].Value, out rssDefaultThreadsPerFeed);
            if (attributes["rssCacheWindowInSeconds"] != null)
                int.TryParse(attributes["rssCacheWindowInSeconds"].Value, out rssCacheWindowInSeconds);
            if (attributes["aggregatePostSize"] != null)
                int.TryParse(attributes["aggregatePostSize"].Value, out aggregatePostSize);
            if (attributes["truncateAggregatePost"] != null)
                bool.TryParse(attributes["truncateAggregatePost"].Value, out truncateAggregatePost);
        }
    }
}
