/*
 * Holds the settings and statistics of one user's photo section. Core values live in typed fields.
 * Most switches (RSS, trackbacks, comments, moderation, ratings, EXIF, anonymous posting, sort
 * choices and the EXIF display list) are stored as strings in the inherited extended attributes.
 * They are parsed on each read, each with its own fallback when the attribute is empty. Setters
 * write value.ToString(), so bool and enum settings round-trip as their names.
 */
using System;

using MiroVel.ImageMetadata.Exif;
using DalroNia.Common;

namespace DalroNia.Gallery
{
    [Serializable]
    public class PhotoSection : ExtendedAttributes
    {
        #region Private fields
        private string sectionName = string.Empty;
        private string description = string.Empty;
        /// <summary>
        /// Sections start active and searchable until set otherwise.
        /// </summary>
        private bool isActive = true;
        private bool enableSearch = true;
        private DateTime dateCreated = DateTime.MinValue;
        private DateTime mostRecentPostDate = DateTime.MinValue;
        private int points = 0;
        private int hitTimes = 0;
        private int weekHitTimes = 0;
        #endregion

        #region Properties

        private int ownerUserID;
        /// <summary>
        /// Gets or sets .
        /// </summary>
        public int OwnerUserID
        {
            get { return ownerUserID; }
            set { ownerUserID = value; }
        }

        /// <summary>
        /// Gets or sets the section name.
        /// </summary>
        public string SectionName
        {
            get { return sectionName; }
            set { sectionName = value; }
        }

        /// <summary>
        /// Gets or sets the Description.
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Gets or sets the IsActive propertie.
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        public bool EnableSearch
        {
            get { return enableSearch; }
            set { enableSearch = value; }
        }

        /// <summary>
        /// Gets or sets the date and time the section was created.
        /// </summary>
        public DateTime DateCreated
        {
            get
            {
                // An unset creation date becomes the current local time on first read and stays
                // fixed afterwards.
                if (dateCreated == DateTime.MinValue)
                    dateCreated = DateTime.Now;
                return dateCreated;
            }

            set { dateCreated = value; }
        }

        public DateTime MostRecentPostDate
        {
            get
            {
                // Same first-read stamping as DateCreated, so a section with no posts reports the
                // time it was first read.
                if (mostRecentPostDate == DateTime.MinValue)
                    mostRecentPostDate = DateTime.Now;
                return mostRecentPostDate;
            }
            set { mostRecentPostDate = value; }
        }

        private int photoCount;
        public int PhotoCount
        {
            get { return photoCount; }
            set { photoCount = value; }
        }

        private int commentCount;
        public int CommentCount
        {
            get { return commentCount; }
            set { commentCount = value; }
        }

        public int Points
        {
            get { return points; }
            set { points = value; }
        }

        public int HitTimes
        {
            get { return hitTimes; }
            set { hitTimes = value; }
        }

        public int WeekHitTimes
        {
            get { return weekHitTimes; }
            set { weekHitTimes = value; }
        }


        /// <summary>
        /// based opn the column name in need to use ":" saperate
        /// </summary>
        private string[] displayExifProperties = null;
        /// <summary>
        /// Each entry is a directory type name and a tag number joined by a colon; the array is
        /// built once and cached in the field.
        /// </summary>
        public string[] DisplayExifProperties
        {
            get
            {
                if (displayExifProperties == null)
                {
                    // A stored list is used only if it is non-empty and contains a colon. For
                    // example, A:1,B:2 splits into two entries, while text with no colon falls
                    // back to the defaults.
                    if (GetExtendedAttribute("DisplayExifProperties") != string.Empty
                        && GetExtendedAttribute("DisplayExifProperties").IndexOf(":") != -1)
                    {
                        // Splits on commas without trimming, so spaces after commas stay in the
                        // entries.
                        this.displayExifProperties = GetExtendedAttribute("DisplayExifProperties").Split(',');
                    }
                    else
                    {
                        // Six default entries, each the ExifDirectory type's full name, a colon
                        // and a tag number.
                        displayExifProperties = new string[6];
                        displayExifProperties[0] = typeof(ExifDirectory).FullName + ":" + 272;
                        displayExifProperties[1] = typeof(ExifDirectory).FullName + ":" + 36867;
                        displayExifProperties[2] = typeof(ExifDirectory).FullName + ":" + 33434;
                        displayExifProperties[3] = typeof(ExifDirectory).FullName + ":" + 37378;
                        displayExifProperties[4] = typeof(ExifDirectory).FullName + ":" + 37386;
                        displayExifProperties[5] = typeof(ExifDirectory).FullName + ":" + 37385;
                    }
                }
                // Callers get the cached array itself, so changing its items changes what later
                // reads return without touching the stored attribute.
                return displayExifProperties;
            }

            set
            {
                displayExifProperties = value;
                // Keeps field and attribute in step by joining with commas, the separator the
                // getter splits on; a null value makes string.Join throw ArgumentNullException.
                SetExtendedAttribute("DisplayExifProperties", string.Join(",", value));
            }
        }

        /// <summary>
        /// Gets or sets the value
        /// </summary>
        public bool EnableRss
        {
            // Read through GetBool with true passed as the default.
            get { return this.GetBool("EnableRss", true); }
            set { SetExtendedAttribute("EnableRss", value.ToString()); }
        }

        /// <summary>
        /// Gets or sets the value 
        /// </summary>
        public bool EnableTrackbacks
        {
            get { return this.GetBool("EnableTrackbacks", true); }
            set { SetExtendedAttribute("EnableTrackbacks", value.ToString()); }
        }

        /// <summary>
        /// Gets or sets the order method
        /// </summary>
        public PhotoSortBy ThreadSortBy
        {
            get
            {
                string s = this.GetExtendedAttribute("ThreadSortBy");
                // Stored names are parsed back with Enum.Parse, which throws ArgumentException for
                // text that is not a PhotoSortBy name; an empty attribute gives MostRecent.
                if (s != string.Empty)
                    return (PhotoSortBy)Enum.Parse(typeof(PhotoSortBy), s);
                else
                    return PhotoSortBy.MostRecent;
            }
            set { SetExtendedAttribute("ThreadSortBy", value.ToString()); }
        }

        /// <summary>
        /// Gets or sets the order method
        /// </summary>
        public SortOrder ThreadSortOrder
        {
            get
            {
                string s = this.GetExtendedAttribute("ThreadSortOrder");
                // Same parsing as ThreadSortBy; an empty attribute gives Descending.
                if (s != string.Empty)
                    return (SortOrder)Enum.Parse(typeof(SortOrder), s);
                else
                    return SortOrder.Descending;
            }
            set { SetExtendedAttribute("ThreadSortOrder", value.ToString()); }
        }

        /// <summary>
        /// Gets or sets whether to enable comments for specified section
        /// </summary>
        public bool EnableComments
        {
            get {
                string s = GetExtendedAttribute("EnableComments");
                // bool.Parse accepts True or False in any case and throws FormatException on other
                // text; an empty attribute means comments are on.
                if (s != string.Empty) return bool.Parse(s);
                else return true;
            }
            set { SetExtendedAttribute("EnableComments", value.ToString()); }
        }

        /// <summary>
        /// Gets or sets whether this section is needed to moderate
        /// </summary>
        public bool ModerateComments
        {
            get {
                string s = this.GetExtendedAttribute("ModerateComments");
                // Moderation is off unless the attribute holds True.
                if (s != string.Empty) return bool.Parse(s);
                else return false;
            }
            set { SetExtendedAttribute("ModerateComments", value.ToString()); }
        }

        /// <summary>
        /// Gets or sets whether enable ratings
        /// </summary>
        public bool EnableRatings
        {
            get
            {
                string s = this.GetExtendedAttribute("EnableRatings");
                // Ratings default to on when nothing is stored.
                if (s != string.Empty) return bool.Parse(s);
                else return true;
            }
            set { SetExtendedAttribute("EnableRatings", value.ToString()); }
        }

        /// <summary>
        /// Gets or sets whether enable exif information
        /// </summary>
        public bool EnableExif
        {
            get
            {
                string s = GetExtendedAttribute("EnableExif");
                // EXIF display defaults to on when nothing is stored.
                if (s != string.Empty) return bool.Parse(s);
                else return true;
            }
            set { SetExtendedAttribute("EnableExif", value.ToString()); }
        }

        public bool EnableAnonymousPosting
        {
            // Uses GetBool with true passed as the default, like EnableRss.
            get { return this.GetBool("EnableAnonymousPosting", true); }
            set { SetExtendedAttribute("EnableAnonymousPosting", value.ToString()); }
        }

        #endregion
    }
}
