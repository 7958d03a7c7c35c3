/*
 * Holds one weblog as a serializable entity. Names, dates, counters and the owner's user id are
 * plain fields. Feature switches and the moderation mode are kept as string extended attributes
 * through the ExtendedAttributes base. The owning User is loaded lazily from OwnerUserID the first
 * time it is read.
 */
using System;

using DalroNia.Common;

namespace DalroNia.Blog
{
    //Weblog entity for BlogProvider
    [Serializable]
    public class Weblog : ExtendedAttributes
    {
 

        private string weblogName;
        /// <summary>
        /// The name of the weblog.
        /// </summary>
        public string WeblogName
        {
            get { return weblogName; }
            set { weblogName = value; }
        }

        private string description;
        /// <summary>
        /// An description, max length is 256.
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// New instances start active.
        /// </summary>
        private bool isActive = true;
        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        private bool enableSearch;
        public bool EnableSearch
        {
            get { return enableSearch; }
            set { enableSearch = value; }
        }

        private DateTime dateCreated;
        /// <summary>
        /// The date the weblog is created.
        /// </summary>
        public DateTime DateCreated
        {
            get { return dateCreated; }
            set { dateCreated = value; }
        }
        
        private DateTime mostRecentPostDate;
        /// <summary>
        /// the Date of most recent thread
        /// </summary>
        public DateTime MostRecentPostDate
        {
            get { return mostRecentPostDate; }
            set { mostRecentPostDate = value; }
        }
        
         private int threadCount;
        /// <summary>
        ///  the count of threads of this blog
        /// </summary>
        public int ThreadCount
        {
            get { return threadCount; }
            set { threadCount = value; }
        }
       

        private int commentCount;
        /// <summary>
        /// the cout of comments of this blog
        /// </summary>
        public int CommentCount
        {
            get { return commentCount; }
            set { commentCount = value; }
        }
        private int points;

        public int Points
        {
            get { return points; }
            set { points = value; }
        }
        private int hitTimes;

        public int HitTimes
        {
            get { return hitTimes; }
            set { hitTimes = value; }
        }
        private int weekHitTimes;

        public int WeekHitTimes
        {
            get { return weekHitTimes; }
            set { weekHitTimes = value; }
        }
        private int ownerUserID;

        public int OwnerUserID
        {
            get { return ownerUserID; }
            set { ownerUserID = value; }
        }
        /// <summary>
        /// Caches the resolved owner; it is filled only by the Owner getter or setter.
        /// </summary>
        private User owner;

        public User Owner
        {
            get
            {
                // On first read, loads the user for OwnerUserID and falls back to the anonymous
                // user when that lookup returns null, then keeps the result. Changing OwnerUserID
                // later does not refresh a cached owner, and setting Owner does not change
                // OwnerUserID.
                if (owner == null) owner = Users.GetUser(OwnerUserID);
                if (owner == null) owner = Users.GetAnonymousUser();
                return owner;
            }
            set { owner = value; }
        }
        #region private ExtendedAttribues Properties

        /// <summary>
        /// when user postthread ,is or not to open the function of comment 
        /// </summary>
        public bool EnableComments
        {
            get
            {
                // Each Enable flag is stored as bool.ToString, "True" or "False", and read back
                // through GetBool with a default of true. A weblog without the attribute therefore
                // has the feature switched on until it is explicitly set to false.
                return GetBool("EnableComments", true);
            }
            set
            {
                SetExtendedAttribute("EnableComments", value.ToString());
            }
        }
        /// <summary>
        /// is  anonymous post
        /// </summary>
        public bool EnableAnonymousPosting
        {
            get
            {
                return GetBool("EnableAnonymousPosting", true);
            }
            set
            {
                SetExtendedAttribute("EnableAnonymousPosting", value.ToString());
            }
        }
        /// <summary>
        ///  aggregte to the site index page
        /// </summary>
        public bool EnableAggBugs
        {
            get
            {
                return GetBool("EnableAggBugs", true);
            }
            set
            {
                SetExtendedAttribute("EnableAggBugs", value.ToString());
            }
        }
        /// <summary>
        /// tracback function
        /// </summary>
        public bool EnableTrackback
        {
            get
            {
                return GetBool("EnableTrackback", true);
            }
            set
            {
                SetExtendedAttribute("EnableTrackback", value.ToString());
            }
        }
        /// <summary>
        /// rate this blog function
        /// </summary>
        public bool EnableRating
        {
            get
            {
                return GetBool("EnableRating", true);
            }
            set
            {
                SetExtendedAttribute("EnableRating", value.ToString());
            }
        }

        public CommentModerationType ModerationType
        {
            get
            {
                // Stored under the key "CommentModerationType" as the enum member's name, with
                // None when the attribute is absent. Enum.Parse is case-sensitive here and throws
                // ArgumentException for a name that is not a CommentModerationType member.
                return (CommentModerationType)Enum.Parse(typeof(CommentModerationType), GetString("CommentModerationType", CommentModerationType.None.ToString()), false);
            }
            set
            {
                SetExtendedAttribute("CommentModerationType", value.ToString());
            }
        }

        #endregion

    }
}
