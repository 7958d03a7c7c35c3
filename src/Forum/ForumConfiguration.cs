using System;
using System.Xml.Linq;
using DalroNia.Utils;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Forum
{
    /// <summary>
    /// Represents the Forum configuration.
    /// </summary>
    public class ForumConfiguration : ApplicationConfiguration
    {
        /// <summary>
        /// Stays null when the constructor gets a null element.
        /// </summary>
        private ForumAttachmentSettings attachmentSettings;
        /// <summary>
        /// Hides the base Instance. Yields null if the "Forum" entry is not a ForumConfiguration.
        /// </summary>
        public static new ForumConfiguration Instance()
        {
            return ApplicationConfigurations.Instance().GetConfig("Forum") as ForumConfiguration;
        }

        public ForumConfiguration(XElement xElement)
            : base(xElement)
        {
            // With a null element, every setting keeps its field default and AttachmentSettings
            // stays null.
            if (xElement != null)
            {
                XElement settingsElement = xElement.Element("attachmentSettings");
                AttachmentSettings = Serializer.ConvertToObject<ForumAttachmentSettings>(settingsElement);

                XAttribute attribute = xElement.Attribute("enableForumsRSS");
                if (attribute != null)
                {
                    // Field initializers run before this body. So if the attribute is missing, or
                    // bool.Parse or int.Parse rejects it, the default stays. The parse exception
                    // is swallowed. The same pattern repeats below.
                    try
                    {
                        _enableForumsRSS = bool.Parse(attribute.Value);
                    }
                    catch { }
                }
                attribute = xElement.Attribute("_enableAttachments");
                if (attribute != null)
                {
                    try
                    {
                        _enableAttachments = bool.Parse(attribute.Value);
                    }
                    catch { }
                }
                // No range check is made, so zero or negative values are stored as given.
                attribute = xElement.Attribute("maxAttachmentsPerPost");
                if (attribute != null)
                {
                    try
                    {
                        maxAttachmentsPerPost = int.Parse(attribute.Value);
                    }
                    catch { }
                }
                attribute = xElement.Attribute("enableThreadStatus");
                if (attribute != null)
                {
                    try
                    {
                        _enableThreadStatus = bool.Parse(attribute.Value);
                    }
                    catch { }
                }
                // Any int is accepted here too; for example, "0" is stored as 0.
                attribute = xElement.Attribute("postsPerPage");
                if (attribute != null)
                {
                    try
                    {
                        _postsPerPage = int.Parse(attribute.Value);
                    }
                    catch { }
                }
                attribute = xElement.Attribute("threadsPerPage");
                if (attribute != null)
                {
                    try
                    {
                        _threadsPerPage = int.Parse(attribute.Value);
                    }
                    catch { }
                }
                attribute = xElement.Attribute("maxLengthPerReply");
                if (attribute != null)
                {
                    try
                    {
                        _maxLengthPerReply = int.Parse(attribute.Value);
                    }
                    catch { }
                }
                attribute = xElement.Attribute("rssCacheWindowInSeconds");
                if (attribute != null)
                {
                    try
                    {
                        _rssCacheWindowInSeconds = int.Parse(attribute.Value);
                    }
                    catch { }
                }
                attribute = xElement.Attribute("rssDefaultThreadsPerFeed");
                if (attribute != null)
                {
                    try
                    {
                        _rssDefaultThreadsPerFeed = int.Parse(attribute.Value);
                    }
                    catch { }
                }
                attribute = xElement.Attribute("hotThreshold");
                if (attribute != null)
                {
                    try
                    {
                        hotThreshold = int.Parse(attribute.Value);
                    }
                    catch { }
                }
                // Unlike the blocks above, TryParse writes 0 to its out argument when parsing
                // fails. An unparsable value therefore replaces the default 50 with 0, while a
                // missing attribute keeps 50.
                attribute = xElement.Attribute("sectionLogoImageX");
                if (attribute != null) int.TryParse(attribute.Value, out sectionLogoImageX);

                attribute = xElement.Attribute("sectionLogoImageY");
                if (attribute != null) int.TryParse(attribute.Value, out sectionLogoImageY);

                attribute = xElement.Attribute("enableAutoCreate");
                // An unparsable value turns EnableAutoCreate to false, because bool.TryParse
                // writes false on failure.
                if (attribute != null) bool.TryParse(attribute.Value, out _enableAutoCreate);
            }
        }


        #region Propertys


        /// <summary>
        /// The defaults below apply when the matching attribute is absent or fails to parse.
        /// </summary>
        private int _threadsPerPage = 20;
        /// <summary>
        /// Gets or sets the number of topics a user will see in the ThreadList.aspx page.
        /// </summary>
        /// <value>The number of topics a user will see in the ThreadList.aspx page.</value>
        public int ThreadsPerPage
        {
            get { return _threadsPerPage; }
            set { _threadsPerPage = value; }
        }


        private int _postsPerPage = 15;
        /// <summary>
        /// Gets or sets the number of posts to display per page.
        /// </summary>
        /// <value>The number of posts to display per page.</value>
        public int PostsPerPage
        {
            get { return _postsPerPage; }
            set { _postsPerPage = value; }
        }

        private int _maxLengthPerReply = 6000;
        /// <summary>
        /// Gets or sets the max number of characters allowed for one post/reply.
        /// </summary>
        /// <value>The max number of characters allowed for one post/reply.</value>
        public int MaxLengthPerReply
        {
            get { return _maxLengthPerReply; }
            set { _maxLengthPerReply = value; }
        }


        private bool _enableThreadStatus = false;
        /// <summary>
        /// Gets or sets a value indicating whether to enable statuses on threads (i.e. Open, Closed, Featured).
        /// </summary>
        /// <value>If set to <c>true</c> different statuses, such as Open, Closed and Featured can be used for forum threads.</value>
        public bool EnableThreadStatus
        {
            get { return _enableThreadStatus; }
            set { _enableThreadStatus = value; }
        }

        private bool _enableForumsRSS = true;
        /// <summary>
        /// Gets or sets a value indicating whether to enable Rss for the forums application.
        /// </summary>
        /// <value>If set to <c>true</c>, then all forum discussions are to be syndicated.</value>
        public bool EnableForumsRSS
        {
            get { return _enableForumsRSS; }
            set { _enableForumsRSS = value; }
        }


        private int _rssDefaultThreadsPerFeed = 50;
        /// <summary>
        /// Gets or sets an integer that specifies the DEFAULT number of threads to display per Rss Feed, 
        /// for syndicated Rss (not related to a Group) Feeds.
        /// </summary>
        /// <value>An integer that specifies the DEFAULT number of threads to display per Rss Feed.</value>
        public int RssDefaultThreadsPerFeed
        {
            get { return _rssDefaultThreadsPerFeed; }
            set { _rssDefaultThreadsPerFeed = value; }
        }


        private int _rssCacheWindowInSeconds = 90;
        /// <summary>
        /// Gets or sets the number of seconds objects should be cached in the output cache to be used across Rss Feed requests.
        /// </summary>
        /// <value>An integer that specifies the number of seconds objects should be cached in the output cache to be used across Rss Feed requests.</value>
        public int RssCacheWindowInSeconds
        {
            get { return _rssCacheWindowInSeconds; }
            set { _rssCacheWindowInSeconds = value; }
        }

        private bool _enableAttachments = true;
        public bool EnableAttachments
        {
            get { return _enableAttachments; }
            set { _enableAttachments = value; }
        }

        private int maxAttachmentsPerPost = 5;
        public int MaxAttachmentsPerPost
        {
            get { return maxAttachmentsPerPost; }
            set { maxAttachmentsPerPost = value; }
        }

        /// <summary>
        /// Gets or sets the attachment settings.
        /// </summary>
        /// <value>The attachment settings.</value>
        public ForumAttachmentSettings AttachmentSettings
        {
            get { return attachmentSettings; }
            set { attachmentSettings = value; }
        }


        private int hotThreshold = 800;
        /// <summary>
        /// Gets or sets the hot threshold.
        /// </summary>
        /// <value>The hot threshold.</value>
        public int HotThreshold
        {
            get { return hotThreshold; }
            set { hotThreshold = value; }
        }


        /// <summary>
        /// Built on first read from SectionLogoImageX and SectionLogoImageY, then reused. Those
        /// have no setters, so the cached object stays in step with them after construction.
        /// </summary>
        ImageSettings sectionLogoImageSettings = null;
        /// <summary>
        /// To be used for Section logo settings and thumbnail image settings
        /// </summary>
        public ImageSettings SectionLogoImageSettings
        {
            get
            {
                if (sectionLogoImageSettings == null)
                {
                    sectionLogoImageSettings = new ImageSettings(SectionLogoImageX, SectionLogoImageY, true);
                    sectionLogoImageSettings.EnabledCrop = true;

                }
                return sectionLogoImageSettings;
            }
        }

        /// <summary>
        /// Only the constructor can change this, since there is no setter.
        /// </summary>
        int sectionLogoImageX = 50;
        public int SectionLogoImageX
        {
            get
            {
                return sectionLogoImageX;
            }
        }

        int sectionLogoImageY = 50;
        public int SectionLogoImageY
        {
            get
            {
                return sectionLogoImageY;
            }
        }
        private bool _enableAutoCreate = true;
        /// <summary>
        /// when true for each new site that is created Forum Section will automatically be created
        /// </summary>
        public bool EnableAutoCreate
        {
            get { return _enableAutoCreate; }
            set { _enableAutoCreate = value; }
        }
        #endregion
    }
}
