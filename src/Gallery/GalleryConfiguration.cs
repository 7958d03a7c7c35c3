/*
 * Holds the gallery's settings: size limits, quotas, RSS, popular-post and duplicate-post values,
 * attachment settings, and a width, height and quality for each of seven image sizes. Every value
 * starts from a field default. Initialize first lets the base class process the configuration
 * node, then overwrites the values that appear as attributes and deserializes the
 * AttachmentSettings child node. Each size's ImageSettings object is built from the current X, Y
 * and quality values on its first read and then cached, so those values must be final before any
 * of these getters is called. A per-size quality of 0 or below falls back to the shared Quality
 * value, and the static Instance methods return the object the base class supplies for this type,
 * with or without its cache.
 */
using System;
using System.Xml;

using DalroNia.Configuration;
using DalroNia.Common;

namespace DalroNia.Gallery
{
    /// <summary>
    /// Marked Serializable, so instances can go through the runtime's serializer together with
    /// their private fields.
    /// </summary>
    [Serializable]
    public class GalleryConfiguration : ApplicationConfiguration
    {
        #region PrivateVar
        /// <summary>
        /// Defaults to true; Initialize reads no attribute for it, so only the property setter
        /// changes it.
        /// </summary>
        private bool autoCreateGallery = true;

        /// <summary>
        /// Read from the allowEncodedUnicodeCharsInMetadata attribute; an unparsable value leaves
        /// it false, because Boolean.TryParse writes false on failure.
        /// </summary>
        private bool allowEncodedUnicodeCharsInMetadata = true;

        /// <summary>
        /// Shared quality, 80 by default, that every per-size quality getter returns when its own
        /// field is 0 or below; Initialize reads no attribute for it.
        /// </summary>
        private int quality = 80;

        /// <summary>
        /// -1 means unset: HasMaxX tests for exactly -1, and the MaxX setter raises anything lower
        /// to -1.
        /// </summary>
        private int maxX = -1;

        /// <summary>
        /// Same -1 convention as maxX, tested by HasMaxY.
        /// </summary>
        private int maxY = -1;

        /// <summary>
        /// Same -1 convention; the setter clamps values below -1, and GetFormattedImageQuota shows
        /// any negative value as an empty string.
        /// </summary>
        private int imageQuota = -1;

        /// <summary>
        /// Same -1 convention; GetFormattedDiskQuota turns negatives into an empty string and
        /// divides positive values by 1024.
        /// </summary>
        private int diskQuota = -1;

        /// <summary>
        /// Read from the enableViweOriginalPhoto attribute with Boolean.TryParse, so a value that
        /// cannot be parsed turns this true default off.
        /// </summary>
        private bool enableViweOriginalPhoto = true;

        /// <summary>
        /// The RSS defaults are not read by Initialize, so they change only through their setters.
        /// </summary>
        private int _rssCacheWindowInSeconds = 90;

        private int _rssDefaultThreadsPerFeed = 50;

        /// <summary>
        /// Read from the siteCategoryLevel attribute; an unparsable value stores 0 instead of this
        /// default of 1.
        /// </summary>
        private int _siteCategoryLevel = 1;

        /// <summary>
        /// Initialize does not read these popular-post thresholds or the duplicate-post fields
        /// below, so they keep these defaults unless a setter changes them.
        /// </summary>
        private int _PopularPostLevelPosts = 15;

        private int _PopularPostLevelViews = 200;

        private int _PopularPostLevelDays = 3;

        private bool _EnableDuplicatePosts = false;

        private int _DuplicatePostIntervalInMinutes = 15;

        /// <summary>
        /// Stays null until Initialize runs or the setter is used; three image sizes read their
        /// watermark flag from it, so it must be non-null before those getters run.
        /// </summary>
        private GalleryAttachmentSettings _fileSettings = null;
        #endregion

        #region Default ImageSettings
        // Icon size: 75x75
        private ImageSettings iconImageSetting = null;
        /// <summary>
        /// Default icon size, which the iconX and iconY attributes can overwrite; IconImageSettings
        /// reads it only once, when it first builds its cached object.
        /// </summary>
        private int iconX = 75;
        private int iconY = 75;
        /// <summary>
        /// -1 makes IconQuality fall back to Quality; any value of 0 or below does the same.
        /// </summary>
        private int iconQuality = -1;

        // Thumbnail size: 100x100
        private ImageSettings thumbnailImageSettings = null;
        /// <summary>
        /// Thumbnail dimensions, read once by ThumbnailImageSettings when it builds its cached
        /// object.
        /// </summary>
        private int thumbnailX = 100;
        private int thumbnailY = 100;
        private int thumbnailQuality = -1;

        // Secondary thumbnail size: 240x240
        private ImageSettings secondaryThumbnailImageSettings = null;
        /// <summary>
        /// Secondary thumbnail dimensions; the thumbnailX-style attributes named
        /// secondaryThumbnailX and secondaryThumbnailY can overwrite them.
        /// </summary>
        private int secondaryThumbnailX = 240;
        private int secondaryThumbnailY = 240;
        private int secondaryThumbnailQuality = -1;

        // Details size: 500x500
        private ImageSettings detailsImageSettings = null;
        /// <summary>
        /// Details dimensions, set from the pictureDetailsX and pictureDetailsY attributes when
        /// present.
        /// </summary>
        private int pictureDetailsX = 500;
        private int pictureDetailsY = 500;
        private int pictureDetailsQuality = -1;

        // Large size: 800x800
        private ImageSettings largeImageSettings = null;
        /// <summary>
        /// Large size; its ImageSettings, like the details and secondary thumbnail ones, also
        /// copies the attachment watermark flag.
        /// </summary>
        private int largeX = 800;
        private int largeY = 800;
        private int largeQuality = -1;

        // Slideshow size: 500x500
        private ImageSettings slideshowImageSettings = null;
        /// <summary>
        /// Slideshow dimensions; the same default box as details but a separate ImageSettings
        /// object with no watermark flag.
        /// </summary>
        private int slideshowX = 500;
        private int slideshowY = 500;
        private int slideShowQuality = -1;

        // Channel slideshow size: 320x240
        private ImageSettings channelSlideshowImageSettings = null;
        /// <summary>
        /// The only non-square default, 320 by 240; ChannelSlideshowImageSettings also turns on
        /// cropping for it.
        /// </summary>
        private int channelSlideshowX = 320;
        private int channelSlideshowY = 240;
        private int channelSlideShowQuality = -1;
        #endregion

        /// <summary>
        /// Gets the application ID of the gallery
        /// </summary>
        public override int ApplicationID
        {
            // The ID is not stored in a field; each read asks the ApplicationIDs singleton again.
            get { return ApplicationIDs.Instance().Gallery(); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has max size.
        /// </summary>
        /// <value><c>true</c> if this instance has max size; otherwise, <c>false</c>.</value>
        public bool HasMaxSize
        {
            // True when either axis has a limit: MaxX 1024 with MaxY -1 gives true, and only both
            // at -1 gives false.
            get { return this.HasMaxX || this.HasMaxY; }
        }
        
        /// <summary>
        /// Gets a value indicating whether this instance has max X.
        /// </summary>
        /// <value><c>true</c> if this instance has max X; otherwise, <c>false</c>.</value>
        public bool HasMaxX
        {
            // Tests for exactly -1; Initialize writes maxX directly and skips the setter's clamp,
            // so a configured -5 stays -5 and counts as a limit here.
            get { return !(this.MaxX == -1); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has max Y.
        /// </summary>
        /// <value><c>true</c> if this instance has max Y; otherwise, <c>false</c>.</value>
        public bool HasMaxY
        {
            get { return !(this.MaxY == -1); }
        }
        
        /// <summary>
        /// Gets or sets the max x.
        /// </summary>
        /// <value>The max x.</value>
        public int MaxX
        {
            get { return this.maxX; }
            // Clamps to -1, so -5 is stored as -1 and -1 is the smallest value that gets through
            // this setter.
            set { if (value < -1) value = -1; this.maxX = value; }
        }
        
        /// <summary>
        /// Gets or sets the max y.
        /// </summary>
        /// <value>The max y.</value>
        public int MaxY
        {
            get { return this.maxY; }
            // Same clamp as MaxX.
            set { if (value < -1) value = -1; this.maxY = value; }
        }
        
        /// <summary>
        /// Gets or sets the quality value
        /// </summary>
        public int Quality
        {
            get { return this.quality; }
            // A change here reaches every per-size quality getter whose own field is 0 or below,
            // but not ImageSettings objects that were already built and cached.
            set { this.quality = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to auto create a gallery when someone adds a photo from a new gallery.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [auto create gallery]; otherwise, <c>false</c>.
        /// </value>
        public bool AutoCreateGallery
        {
            get { return this.autoCreateGallery; }
            set { this.autoCreateGallery = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [allow XSS chars in metadata].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [allow XSS chars in metadata]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowEncodedUnicodeCharsInMetadata
        {
            get { return this.allowEncodedUnicodeCharsInMetadata; }
            set { this.allowEncodedUnicodeCharsInMetadata = value; }
        }
        
        /// <summary>
        /// Gets or sets how long (in seconds) to cache photo threads per RSS feed.
        /// </summary>
        public int RssCacheWindowInSeconds
        {
            get { return this._rssCacheWindowInSeconds; }
            set { this._rssCacheWindowInSeconds = value; }
        }
        
        /// <summary>
        /// Gets or sets how many threads to get per RSS feed.
        /// </summary>
        public int RssDefaultThreadsPerFeed
        {
            get { return this._rssDefaultThreadsPerFeed; }
            set { this._rssDefaultThreadsPerFeed = value; }
        }
        
        /// <summary>
        /// Gets or sets DiskQuota.
        /// </summary>
        public int DiskQuota
        {
            get { return this.diskQuota; }
            // Same clamp as MaxX: anything below -1 is stored as -1.
            set { if (value < -1) value = -1; this.diskQuota = value; }
        }
        
        /// <summary>
        /// Gets or sets ImageQuota.
        /// </summary>
        public int ImageQuota
        {
            get { return this.imageQuota; }
            set { if (value < -1) value = -1; this.imageQuota = value; }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether EnableViweOriginalPhoto.
        /// </summary>
        public bool EnableViweOriginalPhoto
        {
            get { return this.enableViweOriginalPhoto; }
            set { this.enableViweOriginalPhoto = value; }
        }
        #region Helper Functions
        /// <summary>
        /// Initialize fills it from the AttachmentSettings child node, or with a new default object
        /// when the deserializer yields null.
        /// </summary>
        public GalleryAttachmentSettings AttachmentSettings
        {
            get { return _fileSettings; }
            set { _fileSettings = value; }
        }
        /// <summary>
        /// Helper function to translate the quota for Friendly to Non Friendly.
        /// </summary>
        public string GetFormattedDiskQuota()
        {
            // Formats the current DiskQuota through the overload below.
            return GetFormattedDiskQuota(DiskQuota);
        }
        /// <summary>
        /// Helper function to translate the quota for Friendly to Non Friendly.
        /// </summary>
        public string GetFormattedDiskQuota(int diskQuota)
        {
            // A negative quota, -1 by default, yields an empty string.
            if (diskQuota < 0)
                return string.Empty;

            // Zero returns "0"; the division below would produce the same text.
            if (diskQuota == 0)
                return diskQuota.ToString();

            // Integer division by 1024 truncates: 5120 gives "5", 1500 gives "1" and 1000 gives
            // "0".
            return (diskQuota / 1024).ToString();
        }
        /// <summary>
        /// Helper function to translate the quota for Friendly to Non Friendly.
        /// </summary>
        public string GetFormattedImageQuota()
        {
            // Formats the current ImageQuota through the overload below.
            return GetFormattedImageQuota(ImageQuota);
        }
        /// <summary>
        /// Helper function to translate the quota for Friendly to Non Friendly.
        /// </summary>
        public string GetFormattedImageQuota(int imageQuota)
        {
            // Negative values, including the -1 default, give an empty string; any other value
            // prints unchanged, e.g. 0 gives "0" and 250 gives "250".
            if (imageQuota < 0)
                return string.Empty;

            return imageQuota.ToString();
        }
        #endregion

        public int SiteCategoryLevel
        {
            get { return this._siteCategoryLevel; }
            set { this._siteCategoryLevel = value; }
        }

        /// <summary>
        /// Gets or sets the popular post level posts.
        /// </summary>
        /// <value>The popular post level posts.</value>
        public int PopularPostLevelPosts
        {
            get { return this._PopularPostLevelPosts; }
            set { this._PopularPostLevelPosts = value; }
        }

        /// <summary>
        /// Gets or sets the popular post level views.
        /// </summary>
        /// <value>The popular post level views.</value>
        public int PopularPostLevelViews
        {
            get { return this._PopularPostLevelViews; }
            set { this._PopularPostLevelViews = value; }
        }

        /// <summary>
        /// Gets or sets the popular post level days.
        /// </summary>
        /// <value>The popular post level days.</value>
        public int PopularPostLevelDays
        {
            get { return this._PopularPostLevelDays; }
            set { this._PopularPostLevelDays = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [enable duplicate posts].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [enable duplicate posts]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableDuplicatePosts
        {
            get { return this._EnableDuplicatePosts; }
            set { this._EnableDuplicatePosts = value; }
        }

        /// <summary>
        /// Gets or sets the duplicate post interval in minutes.
        /// </summary>
        /// <value>The duplicate post interval in minutes.</value>
        public int DuplicatePostIntervalInMinutes
        {
            get { return this._DuplicatePostIntervalInMinutes; }
            set { this._DuplicatePostIntervalInMinutes = value; }
        }

        #region New Properties
        // Icon 
        public ImageSettings IconImageSettings
        {
            get
            {
                // Built once on first read and cached; later changes to IconX, IconY, IconQuality
                // or Quality do not reach the object already returned.
                if (iconImageSetting == null)
                {
                    // The icon is the only size built with false as the third argument and the
                    // only one with upscaling enabled; like the channel slideshow, it also crops.
                    iconImageSetting = new ImageSettings(IconX, IconY, false);
                    iconImageSetting.EnabledUpScale = true;
                    iconImageSetting.EnabledCrop = true;
                    // Stores the quality resolved at build time: with iconQuality -1 and Quality
                    // 80 this stores 80.
                    iconImageSetting.Quality = IconQuality;
                }

                return iconImageSetting;
            }
        }

        public int IconX
        {
            get
            {
                return iconX;
            }
            set
            {
                iconX = value;
            }
        }

        public int IconY
        {
            get
            {
                return iconY;
            }
            set
            {
                iconY = value;
            }
        }

        public int IconQuality
        {
            get
            {
                // The icon's own value is used only when it is above 0: 90 gives 90, while -1 or 0
                // gives Quality (80 by default).
                if (iconQuality > 0) return iconQuality;
                else return Quality;
            }
            set
            {
                iconQuality = value;
            }
        }

        // Thumbnail
        public ImageSettings ThumbnailImageSettings
        {
            get
            {
                // Same build-once-and-cache pattern as IconImageSettings, with no crop or upscale
                // set.
                if (thumbnailImageSettings == null)
                {
                    thumbnailImageSettings = new ImageSettings(ThumbnailX, ThumbnailY, true);
                    thumbnailImageSettings.Quality = ThumbnailQuality;
                }

                return thumbnailImageSettings;
            }
        }
        public int ThumbnailX
        {
            get
            {
                return thumbnailX;
            }
            set
            {
                thumbnailX = value;
            }
        }

        public int ThumbnailY
        {
            get
            {
                return thumbnailY;
            }
            set
            {
                thumbnailY = value;
            }
        }

        public int ThumbnailQuality
        {
            get
            {
                // Same fallback rule as IconQuality: a value of 0 or below returns Quality.
                if (thumbnailQuality > 0) return thumbnailQuality;
                else return Quality;
            }
            set
            {
                thumbnailQuality = value;
            }
        }

        // Secondary Thumbnail
        public ImageSettings SecondaryThumbnailImageSettings
        {
            get
            {
                if (secondaryThumbnailImageSettings == null)
                {
                    secondaryThumbnailImageSettings = new ImageSettings(SecondaryThumbnailX, SecondaryThumbnailY, true);
                    secondaryThumbnailImageSettings.Quality = SecondaryThumbnailQuality;
                    // Dereferences AttachmentSettings, so it must already be set, which is the
                    // case once Initialize has run; the flag is copied once, and later watermark
                    // changes are not seen.
                    secondaryThumbnailImageSettings.EnabledWatermark = this.AttachmentSettings.EnableWatermark;
                }

                return secondaryThumbnailImageSettings;
            }
        }
        public int SecondaryThumbnailX
        {
            get
            {
                return secondaryThumbnailX;
            }
            set
            {
                secondaryThumbnailX = value;
            }
        }

        public int SecondaryThumbnailY
        {
            get
            {
                return secondaryThumbnailY;
            }
            set
            {
                secondaryThumbnailY = value;
            }
        }

        public int SecondaryThumbnailQuality
        {
            get
            {
                if (secondaryThumbnailQuality > 0) return secondaryThumbnailQuality;
                else return Quality;
            }
            set
            {
                secondaryThumbnailQuality = value;
            }
        }

        // Details
        public ImageSettings DetailsImageSettings
        {
            get
            {
                if (detailsImageSettings == null)
                {
                    detailsImageSettings = new ImageSettings(PictureDetailsX, PictureDetailsY, true);
                    detailsImageSettings.Quality = PictureDetailsQuality;
                    // Copies the watermark flag the same way as the secondary thumbnail, with the
                    // same non-null requirement.
                    detailsImageSettings.EnabledWatermark = this.AttachmentSettings.EnableWatermark;
                }

                return detailsImageSettings;
            }
        }

        public int PictureDetailsX
        {
            get
            {
                return pictureDetailsX;
            }
            set
            {
                pictureDetailsX = value;
            }
        }

        public int PictureDetailsY
        {
            get
            {
                return pictureDetailsY;
            }
            set
            {
                pictureDetailsY = value;
            }
        }

        public int PictureDetailsQuality
        {
            get
            {
                if (pictureDetailsQuality > 0) return pictureDetailsQuality;
                else return Quality;
            }
            set
            {
                pictureDetailsQuality = value;
            }
        }

        // Large
        public ImageSettings LargeImageSettings
        {
            get
            {
                if (largeImageSettings == null)
                {
                    largeImageSettings = new ImageSettings(LargeX, LargeY, true);
                    largeImageSettings.Quality = LargeQuality;
                    // Third and last size that takes the attachment watermark flag.
                    largeImageSettings.EnabledWatermark = this.AttachmentSettings.EnableWatermark;
                }

                return largeImageSettings;
            }
        }

        public int LargeX
        {
            get
            {
                return largeX;
            }
            set
            {
                largeX = value;
            }
        }

        public int LargeY
        {
            get
            {
                return largeY;
            }
            set
            {
                largeY = value;
            }
        }

        public int LargeQuality
        {
            get
            {
                if (largeQuality > 0) return largeQuality;
                else return Quality;
            }
            set
            {
                largeQuality = value;
            }
        }

        // Slide show
        public ImageSettings SlideshowImageSettings
        {
            get
            {
                if (slideshowImageSettings == null)
                {
                    slideshowImageSettings = new ImageSettings(SlideshowX, SlideshowY, true);
                    // Like the icon and the thumbnail, the slideshow sets no watermark flag.
                    slideshowImageSettings.Quality = SlideShowQuality;
                }

                return slideshowImageSettings;
            }
        }

        public int SlideshowX
        {
            get
            {
                return slideshowX;
            }
            set
            {
                slideshowX = value;
            }
        }

        public int SlideshowY
        {
            get
            {
                return slideshowY;
            }
            set
            {
                slideshowY = value;
            }
        }

        public int SlideShowQuality
        {
            get
            {
                if (slideShowQuality > 0) return slideShowQuality;
                else return Quality;
            }
            set
            {
                slideShowQuality = value;
            }
        }

        public ImageSettings ChannelSlideshowImageSettings
        {
            get
            {
                if (channelSlideshowImageSettings == null)
                {
                    channelSlideshowImageSettings = new ImageSettings(ChannelSlideshowX, ChannelSlideshowY, true);
                    // Crops to the 320 by 240 default box; the only size besides the icon that
                    // crops.
                    channelSlideshowImageSettings.EnabledCrop = true;
                    channelSlideshowImageSettings.Quality = ChannelSlideShowQuality;
                }

                return channelSlideshowImageSettings;
            }
        }

        public int ChannelSlideshowX
        {
            get
            {
                return channelSlideshowX;
            }
            set
            {
                channelSlideshowX = value;
            }
        }

        public int ChannelSlideshowY
        {
            get
            {
                return channelSlideshowY;
            }
            set
            {
                channelSlideshowY = value;
            }
        }

        public int ChannelSlideShowQuality
        {
            get
            {
                // Same fallback rule as the other per-size qualities.
                if (channelSlideShowQuality > 0) return channelSlideShowQuality;
                else return Quality;
            }
            set
            {
                channelSlideShowQuality = value;
            }
        }
        #endregion

        /// <summary>
        /// Type key passed to the base Instance lookup.
        /// </summary>
        private static readonly Type thisType = typeof(GalleryConfiguration);

        #region Static Methods

        /// <summary>
        /// Returns the gallery configuration, using the cache
        /// </summary>
        /// <returns></returns>
        public static GalleryConfiguration Instance()
        {
            // Uses the cached lookup by default.
            return Instance(true);
        }

        /// <summary>
        /// Returns the gallery configuration, using cache or not as desired
        /// </summary>
        /// <param name="useCache"></param>
        /// <returns></returns>
        public static GalleryConfiguration Instance(bool useCache)
        {
            // The as cast returns null, not an exception, if the base returns an object of another
            // type.
            return ApplicationConfiguration.Instance(thisType, useCache) as GalleryConfiguration;
        }


        #endregion

        #region ApplicationConfiguration Members

        protected override string ConfigSection
        {
            // Section path this class reports to the base class.
            get { return "DalroNia/Gallery"; }
        }

        protected override void Initialize(XmlNode node)
        {
            // The base runs first, so any Enabled value it sets is overridden by the enable
            // attribute below when that attribute is present.
            base.Initialize(node);

            // A null node skips all attribute parsing and leaves the field defaults, but still
            // reaches the default AttachmentSettings below.
            if (node != null)
            {
                XmlAttributeCollection attributes = node.Attributes;
                // Unlike the TryParse calls that follow, Boolean.Parse throws FormatException for
                // anything but true or false (case-insensitive).
                if (attributes["enable"] != null)
                    base.Enabled = Boolean.Parse(attributes["enable"].Value);

                // TryParse writes straight into the field and bypasses the MaxX setter clamp; an
                // unparsable value stores 0 instead of -1, so HasMaxX becomes true.
                if (attributes["maxX"] != null)
                    Int32.TryParse(attributes["maxX"].Value, out this.maxX);

                if (attributes["maxY"] != null)
                    Int32.TryParse(attributes["maxY"].Value, out this.maxY);

                // Boolean.TryParse stores false on failure, so a misspelled value turns a true
                // default off.
                if (attributes["allowEncodedUnicodeCharsInMetadata"] != null)
                    Boolean.TryParse(attributes["allowEncodedUnicodeCharsInMetadata"].Value, out this.allowEncodedUnicodeCharsInMetadata);

                if (attributes["enableViweOriginalPhoto"] != null)
                    Boolean.TryParse(attributes["enableViweOriginalPhoto"].Value, out this.enableViweOriginalPhoto);

                if (attributes["siteCategoryLevel"] != null)
                    Int32.TryParse(attributes["siteCategoryLevel"].Value.ToString(), out this._siteCategoryLevel);

                // Image size
                #region Image directory
                if (attributes["iconX"] != null)
                    Int32.TryParse(attributes["iconX"].Value.ToString(), out this.iconX);

                // This attribute and every size and quality attribute below follow the same rule:
                // an absent attribute keeps the default, and an unparsable one stores 0. A quality
                // of 0 then falls back to Quality, while a size of 0 is passed as is to
                // ImageSettings.
                if (attributes["iconY"] != null)
                    Int32.TryParse(attributes["iconY"].Value.ToString(), out this.iconY);

                if (attributes["iconQuality"] != null)
                    Int32.TryParse(attributes["iconQuality"].Value.ToString(), out this.iconQuality);

                if (attributes["thumbnailX"] != null)
                    Int32.TryParse(attributes["thumbnailX"].Value.ToString(), out this.thumbnailX);

                if (attributes["thumbnailY"] != null)
                    Int32.TryParse(attributes["thumbnailY"].Value.ToString(), out this.thumbnailY);

                if (attributes["thumbnailQuality"] != null)
                    Int32.TryParse(attributes["thumbnailQuality"].Value.ToString(), out this.thumbnailQuality);

                if (attributes["secondaryThumbnailX"] != null)
                    Int32.TryParse(attributes["secondaryThumbnailX"].Value.ToString(), out this.secondaryThumbnailX);

                if (attributes["secondaryThumbnailY"] != null)
                    Int32.TryParse(attributes["secondaryThumbnailY"].Value.ToString(), out this.secondaryThumbnailY);

                if (attributes["secondaryThumbnailQuality"] != null)
                    Int32.TryParse(attributes["secondaryThumbnailQuality"].Value.ToString(), out this.secondaryThumbnailQuality);

                if (attributes["pictureDetailsX"] != null)
                    Int32.TryParse(attributes["pictureDetailsX"].Value.ToString(), out this.pictureDetailsX);

                if (attributes["pictureDetailsY"] != null)
                    Int32.TryParse(attributes["pictureDetailsY"].Value.ToString(), out this.pictureDetailsY);

                if (attributes["pictureDetailsQuality"] != null)
                    Int32.TryParse(attributes["pictureDetailsQuality"].Value.ToString(), out this.pictureDetailsQuality);

                if (attributes["largeX"] != null)
                    Int32.TryParse(attributes["largeX"].Value.ToString(), out this.largeX);

                if (attributes["largeY"] != null)
                    Int32.TryParse(attributes["largeY"].Value.ToString(), out this.largeY);

                if (attributes["largeQuality"] != null)
                    Int32.TryParse(attributes["largeQuality"].Value.ToString(), out this.largeQuality);

                if (attributes["slideshowX"] != null)
                    Int32.TryParse(attributes["slideshowX"].Value.ToString(), out this.slideshowX);

                if (attributes["slideshowY"] != null)
                    Int32.TryParse(attributes["slideshowY"].Value.ToString(), out this.slideshowY);

                if (attributes["slideShowQuality"] != null)
                    Int32.TryParse(attributes["slideShowQuality"].Value.ToString(), out this.slideShowQuality);

                if (attributes["channelSlideshowX"] != null)
                    Int32.TryParse(attributes["channelSlideshowX"].Value.ToString(), out this.channelSlideshowX);

                if (attributes["channelSlideshowY"] != null)
                    Int32.TryParse(attributes["channelSlideshowY"].Value.ToString(), out this.channelSlideshowY);

                if (attributes["channelSlideShowQuality"] != null)
                    Int32.TryParse(attributes["channelSlideShowQuality"].Value.ToString(), out this.channelSlideShowQuality);
                #endregion

                // The first AttachmentSettings child, or null when there is none, is passed to the
                // serializer; the as cast turns a result of any other type into null.
                XmlNode metaNode = node.SelectSingleNode("AttachmentSettings");

                AttachmentSettings = DalroNia.Utils.Serializer.ConvertToObject(metaNode, typeof(GalleryAttachmentSettings)) as GalleryAttachmentSettings;
            }

            // Runs whether or not node was null, so AttachmentSettings is non-null when Initialize
            // returns and the watermark reads in the image getters can succeed.
            if (AttachmentSettings == null)
                AttachmentSettings = new GalleryAttachmentSettings();
        }

        #endregion
    }
}
