/*
 * Models one gallery photo post as a serializable object that carries its own text, counters,
 * flags and attachment, and fetches related data on demand. Plain fields hold values that callers
 * load or set. Some getters reach other managers on every read (ratings, site category, user
 * category), and others only once per instance (tags, section). The Attachment setter copies
 * owner, thread and subject onto the attachment, so those three properties should be set first.
 * Image properties such as Width and FileName read through the attachment and fall back to zero or
 * empty when there is none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Web;
using System.Web.Security;
using System.Data.SqlClient;

using DalroNia.Common;
using DalroNia.Utils;
using DalroNia.Application;
using DalroNia.Configuration;

namespace DalroNia.Gallery
{
    [Serializable]
    public class Photo : ExtendedAttributes, IRateable
    {

        #region Private fields
        private int threadID = 0;
        private int ownerUserID;
        private string author = string.Empty;
        private string subject = string.Empty;
        private string body = string.Empty;
        private string userHostAddress = string.Empty;
        private DateTime postDate = DateTime.MinValue;
        private DateTime lastRepliedDate = DateTime.MinValue;
        private bool isEssential = false;
        /// <summary>
        /// Backs SpecialOrder; the field name differs from the property but holds the same value.
        /// </summary>
        private int specialOrde = 0;
        private DateTime stickyDate = DateTime.MinValue;
        
        private bool isLocked = false;
        private bool isPublic = true;
        private string password = string.Empty;
        private int userCategoryID;
        private int siteCategoryID;
        /// <summary>
        /// New photos start as PreApproved until a caller assigns another status.
        /// </summary>
        private AuditingStatuses auditingStatus = AuditingStatuses.PreApproved;
        private int commentCount = 0;
        private int hitTimes = 0;
        private int rssViewTimes = 0;
        private int ratingSum = 0;
        private int totalRatings = 0;//number of Ratings user had submitted
        private Attachment attachment = null;
        /// <summary>
        /// Null means not loaded yet; UserTags fills it on its first read.
        /// </summary>
        private List<UserTag> userTags = null;
        #endregion

        #region Properties
        /// <summary>
        /// Get or sets .
        /// </summary>
        public int ThreadID
        {
            get { return threadID; }
            set { threadID = value; }
        }

        /// <summary>
        /// Gets or sets .
        /// </summary>
        public int OwnerUserID
        {
            get { return ownerUserID; }
            set { ownerUserID = value; }
        }

        /// <summary>
        /// Gets or sets . 
        /// </summary>
        public string Author
        {
            get { return author; }
            set { author = value; }
        }

        /// <summary>
        /// Gets or sets . 
        /// </summary>
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        /// <summary>
        /// Gets or sets Body.
        /// </summary>
        public string Body
        {
            get { return body; }
            set { body = value; }
        }

        /// <summary>
        /// Gets or sets .
        /// </summary>
        public string UserHostAddress
        {
            get { return userHostAddress; }
            set { userHostAddress = value; }
        }

        /// <summary>
        /// Gets or sets the date and time of the update to the post text.
        /// </summary>
        public DateTime PostDate
        {
            get
            {
                // An unset date is replaced with the current local time on first read, so the
                // value is fixed from then on and later reads return the same moment.
                if (postDate == DateTime.MinValue)
                    postDate = DateTime.Now;
                return postDate;
            }
            set { postDate = value; }
        }

        public DateTime LastRepliedDate
        {
            get { return lastRepliedDate; }
            set { lastRepliedDate = value; }
        }

        public bool IsEssential
        {
            get { return isEssential; }
            set { isEssential = value; }
        }

        public int SpecialOrder
        {
            get { return specialOrde; }
            set { specialOrde = value; }
        }

        public DateTime StickyDate
        {
            get { return stickyDate; }
            set { stickyDate = value; }
        }

        public bool IsLocked
        {
            get { return isLocked; }
            set { isLocked = value; }
        }

        public bool IsPublic
        {
            get { return isPublic; }
            set { isPublic = value; }
        }

        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        public int UserCategoryID
        {
            get { return userCategoryID; }
            set { userCategoryID = value; }
        }

        public int SiteCategoryID
        {
            get { return siteCategoryID; }
            set { siteCategoryID = value; }
        }

        public AuditingStatuses AuditingStatus
        {
            get { return auditingStatus; }
            set { auditingStatus = value; }
        }

        public int CommentCount
        {
            get { return commentCount; }
            set { commentCount = value; }
        }

        public int HitTimes
        {
            get { return hitTimes; }
            set { hitTimes = value; }
        }

        public int RssViewTimes
        {
            get { return rssViewTimes; }
            set { rssViewTimes = value; }
        }

        public int RatingSum
        {
            get { return ratingSum; }
            set { ratingSum = value; }
        }

        public int TotalRatings
        {
            get { return totalRatings; }
            set { totalRatings = value; }
        }

        public double RatingAverage
        {
            get
            {
                // Guards the division when there are no ratings, returning 0 rather than the NaN
                // that 0 divided by 0.0 would give.
                if (TotalRatings == 0) return 0;
                // The cast forces floating-point division: a sum of 14 over 4 ratings gives 3.5,
                // where integer division would give 3.
                return RatingSum / (double)TotalRatings;
            }
        }

        public System.Collections.IList Ratings
        {
            // Not cached: each read queries Photos.GetRatings with the current ThreadID.
            get { return Photos.GetRatings(ThreadID); }
        }

        public Attachment Attachment
        {
            get { return attachment; }
            set
            {
                attachment = value;

                // Copies identity onto the attachment at assignment time, so OwnerUserID, ThreadID
                // and Subject must already hold their final values; changing them later does not
                // update the attachment. Both AssociateID and AttachmentID take the thread ID.
                attachment.OwnerID = OwnerUserID;
                attachment.UserID = OwnerUserID;
                attachment.AssociateID = ThreadID;
                attachment.AttachmentID = ThreadID;
                attachment.FriendlyFileName = Subject;
            }
        }

        public int Width
        {
            get
            {
                // Without an attachment the width reads as 0; Height below follows the same rule.
                if (attachment != null)
                    return attachment.Width;
                return 0;
            }
        }

        public int Height
        {
            get
            {
                if (attachment != null)
                    return attachment.Height;
                return 0;
            }
        }

        public string ContentType
        {
            get
            {
                if (attachment != null)
                    return attachment.ContentType;
                // Empty string, not null, when there is no attachment.
                return string.Empty;
            }
        }

        public long ImageSize
        {
            get
            {
                // Reports 0 for a photo without an attachment.
                if (attachment != null)
                    return attachment.ContentSize;
                else
                    return 0;
            }
        }

        public string FileName
        {
            get
            {
                if (attachment != null)
                    return attachment.FileName;
                return string.Empty;
            }
        }

        public bool EnableComments
        {
            get
            {
                string s = this.GetExtendedAttribute("EnableComments");
                // A per-photo setting overrides the section: any stored text wins, parsed by
                // bool.Parse, which accepts True or False in any case and throws FormatException
                // on other text. The setter always writes one of those two.
                if (s != string.Empty) return bool.Parse(s);

                // With nothing stored, the owner's section decides; this fetches the section on
                // every read instead of using the cached Section property.
                return PhotoSections.GetSection(OwnerUserID).EnableComments;
            }
            set
            {
                this.SetExtendedAttribute("EnableComments", value.ToString());
            }
        }

        public string ForceExcerpt
        {
            // Recomputed on each read from the current Body, with 250 passed to HtmlUtils.TrimHtml
            // as the limit.
            get { return HtmlUtils.TrimHtml(Body, 250); }
        }

        public UserCategory UserCategory
        {
            get
            {
                // Only positive IDs are looked up; 0 or a negative ID yields null without calling
                // the manager.
                if (UserCategoryID > 0)
                    return PhotoCategoryManager.Instance().GetUserCategory(UserCategoryID);
                else
                    return null;
            }
        }

        public SiteCategory SiteCategory
        {
            get
            {
                // Looks the category up among those of the gallery application, whose ID comes
                // from the ApplicationIDs extension; a non-positive ID returns null.
                if (SiteCategoryID > 0)
                    return SiteCategories.Instance(ApplicationIDs.Instance().Gallery()).Get(SiteCategoryID);
                else
                    return null;
            }
        }

        public List<UserTag> UserTags
        {
            get
            {
                // Loaded once per instance from the tag manager by ThreadID; assigning null
                // through the setter makes the next read load again.
                if (userTags == null)
                    userTags = PhotoTagManager.Instance().GetUserTagsOfItem(ThreadID);
                
                return userTags;
            }
            set
            {
                userTags = value;
            }
        }

        /// <summary>
        /// Cache for Section, filled from OwnerUserID at first read; a later change of OwnerUserID
        /// does not refresh it.
        /// </summary>
        PhotoSection _section = null;
        public PhotoSection Section
        {
            get
            {
                if (_section == null)
                    _section = PhotoSections.GetSection(OwnerUserID);

                return _section;
            }
        }

        public string PreviewBody
        {
            // Derived from Body on each read through HtmlUtils.StripForPreview.
            get { return HtmlUtils.StripForPreview(Body); }
        }

        #endregion
    }
}
