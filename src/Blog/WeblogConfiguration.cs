/*
 * Holds the blog application's settings and is loaded through the ApplicationConfiguration base.
 * That base is given this type and the section path "DalroNia/Weblog". Initialize runs base
 * initialization first and then lets attributes and child elements of the section node override
 * the field defaults. Image settings for titles, big news and slides are built lazily from their
 * width and height properties on first read and kept afterwards.
 */
using System;
using System.Configuration;
using System.Xml;
using System.Collections;

using DalroNia.Application;
using DalroNia.Configuration;
using DalroNia.Utils;
using DalroNia.Common;

namespace DalroNia.Blog
{
	/// <summary>
	/// Summary description for WeblogConfiguration.
	/// </summary>
	public class WeblogConfiguration : ApplicationConfiguration
	{
        /// <summary>
        /// Passed to the base Instance so it knows which configuration subclass to build and cache.
        /// </summary>
        private static readonly Type thisType = typeof(WeblogConfiguration);
		
        #region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public WeblogConfiguration()
		{
            
		}

        #endregion


        #region Configuration Instance


        /// <summary>
        /// singleton instance of the configuration
        /// </summary>
        public static WeblogConfiguration Instance()
        {
            return Instance(true);
        }

        /// <summary>
        /// The as-cast returns null if the base hands back an object that is not a
        /// WeblogConfiguration.
        /// </summary>
        public static WeblogConfiguration Instance(bool useCache)
        {
            return ApplicationConfiguration.Instance(thisType, useCache) as WeblogConfiguration;
        }


        #endregion

        #region ApplicationConfiguration members

		/// <summary>
		/// Application ID
		/// </summary>
        public override int ApplicationID
		{
            // Resolves the application id through the Blog extension on the ApplicationIDs
            // instance.
            get { return ApplicationIDsExtensions.Blog(ApplicationIDs.Instance()); }
		}

		/// <summary>
		/// The section name in the <c>web.config</c> file.
		/// </summary>
		protected override string ConfigSection
		{
			get {return "DalroNia/Weblog";}
		}
        #endregion

        #region Configuration Settings

        /// <summary>
        /// Initialize here does not read this value, so only the default or the setter changes it.
        /// </summary>
        private bool _enableAutoCreate = true;
        /// <summary>
        /// Enable auto create
        /// </summary>
        public bool EnableAutoCreate
        {
            get { return _enableAutoCreate; }
            set { _enableAutoCreate = value; }
        }
        private WeblogAttachmentSettings _fileSettings;
        /// <summary>
        /// WeblogAttachmentSettings
        /// </summary>

        public WeblogAttachmentSettings AttachmentSettings
        {
            get { return _fileSettings; }
            set { _fileSettings = value; }
        }

        /// <summary>
        /// Has no setter; only an enableCommentRedirects attribute read in Initialize changes the
        /// default true.
        /// </summary>
        private bool _enableCommentRedirects = true;

        public bool EnableCommentRedirects
        {
            get { return _enableCommentRedirects; }
        }

        /// <summary>
        /// -1 means no size limit: TruncateAggregatePost is false for 0 or -1 and true for, say,
        /// 500.
        /// </summary>
        private int _aggregatePostSize = -1;

        public int AggregatePostSize
        {
            get { return _aggregatePostSize; }
            set { _aggregatePostSize = value; }
        }

        public bool TruncateAggregatePost
        {
            get { return this.AggregatePostSize > 0; }
        }

        /// <summary>
        /// Defaults to 25 unless Initialize finds a servicePostCountLimit attribute.
        /// </summary>
        private int _servicePostCountLimit = 25;

        public int ServicePostCountLimit
        {
            get { return _servicePostCountLimit; }
            set { _servicePostCountLimit = value; }
        }

        /// <summary>
        /// Defaults to 50 unless Initialize finds a rssDefaultThreadsPerFeed attribute.
        /// </summary>
        private int _rssDefaultThreadsPerFeed = 50;

        public int RssDefaultThreadsPerFeed
        {
            get { return _rssDefaultThreadsPerFeed; }
            set { _rssDefaultThreadsPerFeed = value; }
        }

        /// <summary>
        /// EnableRss, EnableAtom and EnableCrossPosting are not read by Initialize here; they keep
        /// these defaults unless set in code.
        /// </summary>
        private bool _enableRss = true;

        public bool EnableRss
        {
            get { return _enableRss; }
            set { _enableRss = value; }
        }

        private bool _enableAtom = false;

        public bool EnableAtom
        {
            get { return _enableAtom; }
            set { _enableAtom = value; }
        }

        /// <summary>
        /// Starts as an empty array rather than null; Initialize replaces it only when the
        /// DefaultPingServices node has children.
        /// </summary>
        private string[] _defaultPingServices = new string[0];

        public string[] DefaultPingServices
        {
            get { return _defaultPingServices; }
            set { _defaultPingServices = value; }
        }

        private bool _enableCrossPosting = false;

        public bool EnableCrossPosting
        {
            get { return _enableCrossPosting; }
            set { _enableCrossPosting =value; }
        }


        #region  Rss cache and category
        /// <summary>
        /// Default of 90 seconds; Initialize does not read this value.
        /// </summary>
        private int _RssCacheWindowInSeconds = 90;

        public int RssCacheWindowInSeconds
        {
            get { return _RssCacheWindowInSeconds; }
            set { _RssCacheWindowInSeconds = value; }
        }


        /// <summary>
        /// Post category level
        /// </summary>
        private int _siteCategoryLevel = 1;
        public int SiteCategoryLevel
        {
            get { return _siteCategoryLevel; }
            set { _siteCategoryLevel = value; }
        }

      
        #endregion
        /// <summary>
        /// int.Parse and bool.Parse throw FormatException on a malformed attribute and stop the
        /// rest of the initialization. siteCategoryLevel uses TryParse instead, which sets the
        /// field to 0, not 1, when parsing fails.
        /// </summary>
        protected override void Initialize(XmlNode node)
        {            
            base.Initialize(node);
            if (node != null)
            {
                XmlAttributeCollection nodeAttributes = node.Attributes;


                XmlAttribute aggregatePostSize = nodeAttributes["aggregatePostSize"];
                if (aggregatePostSize != null) _aggregatePostSize = int.Parse(aggregatePostSize.Value);
                XmlAttribute servicePostCountLimit = nodeAttributes["servicePostCountLimit"];
                if (servicePostCountLimit != null) _servicePostCountLimit = int.Parse(servicePostCountLimit.Value);
                XmlAttribute rssDefaultThreadsPerFeed = nodeAttributes["rssDefaultThreadsPerFeed"];
                if (rssDefaultThreadsPerFeed != null) _rssDefaultThreadsPerFeed = int.Parse(rssDefaultThreadsPerFeed.Value);
                XmlAttribute enableCommentRedirects = nodeAttributes["enableCommentRedirects"];
                if (enableCommentRedirects != null) _enableCommentRedirects = bool.Parse(enableCommentRedirects.Value);

                if (nodeAttributes["siteCategoryLevel"] != null)
                    int.TryParse(nodeAttributes["siteCategoryLevel"].Value.ToString(), out _siteCategoryLevel);


                XmlNode fileSettingsNode = node.SelectSingleNode("AttachmentSettings");
                // Always replaced with whatever Serializer.ConvertToObject yields for the
                // AttachmentSettings child. The as-cast gives null if that result is not a
                // WeblogAttachmentSettings.
                this.AttachmentSettings = Serializer.ConvertToObject(fileSettingsNode, typeof(WeblogAttachmentSettings)) as WeblogAttachmentSettings;
                XmlNode pingServicesNode = node.SelectSingleNode("DefaultPingServices");
                if (pingServicesNode != null && pingServicesNode.HasChildNodes)
                {
                    // Collects the trimmed url attribute of each element child and skips comments,
                    // text and elements without url. Three children where one lacks url give a
                    // two-entry array.
                    ArrayList urls = new ArrayList(pingServicesNode.ChildNodes.Count);
                    for (int i = 0; i < pingServicesNode.ChildNodes.Count; ++i)
                    {
                        if (pingServicesNode.ChildNodes[i].NodeType == XmlNodeType.Element)
                        {
                            XmlAttribute attr = pingServicesNode.ChildNodes[i].Attributes["url"];
                            if (attr != null) urls.Add(attr.Value.Trim());
                        }
                    }
                    this.DefaultPingServices = new string[urls.Count];
                    for (int i = 0; i < urls.Count; ++i)
                    {
                        this.DefaultPingServices[i] = urls[i] as string;
                    }
                }
            }
        }

        #endregion

        #region  titleImage
        private ImageSettings titleImageSettings = null;

        /// <summary>
        /// getter of titleImageSettings
        /// IsFillImage = true
        /// </summary>
        public ImageSettings TitleImageSettings
        {
            get
            {
                // Built once from TitleImageX and TitleImageY (100 by 100 by default) with the
                // fill flag true. Changing the sizes after the first read does not affect the
                // cached instance.
                if (titleImageSettings == null)
                    titleImageSettings = new ImageSettings(TitleImageX, TitleImageY, true);
                
                return titleImageSettings;
            }
        }

        private int titleImageX = 100;

        public int TitleImageX
        {
            get { return titleImageX; }
            set { titleImageX = value; }
        }

        private int titleImageY = 100;

        public int TitleImageY
        {
            get { return titleImageY; }
            set { titleImageY = value; }
        }
        #endregion

        #region  BigNews Image
        /// <summary>
        /// BigNews Image Setting
        /// </summary>
        private ImageSettings bigNewsImageSettings = null;
        public ImageSettings BigNewsImageSettings
        {
            get
            {
                // Built once from BigNewsImageX and BigNewsImageY, 160 by 160 by default, and kept
                // thereafter.
                if (bigNewsImageSettings == null)
                    bigNewsImageSettings = new ImageSettings(BigNewsImageX, BigNewsImageY, true);
                
                return bigNewsImageSettings;
            }
        }

        private int bigNewsImageX = 160;

        public int BigNewsImageX
        {
            get { return bigNewsImageX; }
            set { bigNewsImageX = value; }
        }

        private int bigNewsImageY = 160;

        public int BigNewsImageY
        {
            get { return bigNewsImageY; }
            set { bigNewsImageY = value; }
        }
        #endregion

        #region  Slide
        private ImageSettings slideImageSettings = null;

        public ImageSettings SlideImageSettings
        {
            get
            {
                if (slideImageSettings == null)
                {
                    // Unlike the other image settings, slides also enable cropping; they default
                    // to 320 by 240 and are built once.
                    slideImageSettings = new ImageSettings(SlideImageX, SlideImageY, true);
                    slideImageSettings.EnabledCrop = true;
                }
               
                return slideImageSettings;
            }
        }
        
        private int slideImageX = 320;

        public int SlideImageX
        {
            get { return slideImageX; }
            set { slideImageX = value; }
        }

        private int slideImageY = 240;

        public int SlideImageY
        {
            get { return slideImageY; }
            set { slideImageY = value; }
        } 
        #endregion
    }
}
