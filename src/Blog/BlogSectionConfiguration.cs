/*
 * Extends the Weblog configuration with page sizes for threads and comments and with attachment
 * settings, all read in Initialize from the same configuration node.
 */
using System.Xml;
using DalroNia.Configuration;

namespace DalroNia.Blog
{
    /// <summary>
    /// 博客配置：WeblogConfiguration 的设置（PRIBENIX.config 的 DalroNia/Weblog 节点），另加每页日志数与评论数
    /// </summary>
    public class BlogSectionConfiguration : WeblogConfiguration
    {
        public BlogSectionConfiguration()
        {
        }

        #region Instance

        /// <summary>
        /// Hides the base Instance so callers get this subclass from ApplicationConfiguration; the
        /// as cast returns null if the object returned is of another type.
        /// </summary>
        public static new BlogSectionConfiguration Instance()
        {
            return ApplicationConfiguration.Instance(typeof(BlogSectionConfiguration), true) as BlogSectionConfiguration;
        }

        #endregion

        #region Settings

        /// <summary>
        /// Used when the node has no threadsPerPage attribute; commentsPerPage below follows the
        /// same rule.
        /// </summary>
        private int threadsPerPage = 20;

        /// <summary>
        /// 每页日志数
        /// </summary>
        public int ThreadsPerPage
        {
            get { return threadsPerPage; }
        }

        private int commentsPerPage = 20;

        /// <summary>
        /// 每页评论数
        /// </summary>
        public int CommentsPerPage
        {
            get { return commentsPerPage; }
        }

        private BlogAttachmentSettings blogAttachmentSettings = new BlogAttachmentSettings();

        /// <summary>
        /// 日志附件的设置（Weblog/AttachmentSettings 节点，BlogAttachmentManager 使用）
        /// </summary>
        public BlogAttachmentSettings BlogAttachmentSettings
        {
            get { return blogAttachmentSettings; }
        }

        #endregion

        protected override void Initialize(XmlNode node)
        {
            // The base settings load first, so they apply even when the early return below skips
            // the blog-specific ones.
            base.Initialize(node);
            // XmlNode.Attributes is null for non-element nodes, so such a node keeps every default
            // here, including the attachment settings.
            if (node == null || node.Attributes == null)
                return;
            // An AttachmentSettings child element replaces the default settings object through
            // Serializer.ConvertToObject.
            if (node.SelectSingleNode("AttachmentSettings") != null)
                blogAttachmentSettings = DalroNia.Utils.Serializer.ConvertToObject(node.SelectSingleNode("AttachmentSettings"), typeof(BlogAttachmentSettings)) as BlogAttachmentSettings;
            if (node.Attributes["threadsPerPage"] != null)
                int.TryParse(node.Attributes["threadsPerPage"].Value, out threadsPerPage);
            if (node.Attributes["commentsPerPage"] != null)
                int.TryParse(node.Attributes["commentsPerPage"].Value, out commentsPerPage);
        }
    }
}
