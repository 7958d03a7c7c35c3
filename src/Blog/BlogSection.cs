/*
 * Holds one user's blog record, keyed by the owner's user ID. The stored columns are plain
 * properties, and further switches are kept as string extended attributes. Owner is fetched lazily
 * from Users and then cached on the instance.
 */
using System;
using DalroNia.Common;

namespace DalroNia.Blog
{
    /// <summary>
    /// 用户的博客（与 Weblog 同义，供日志、评论及 MetaWeblog 使用）
    /// </summary>
    [Serializable]
    public class BlogSection : ExtendedAttributes
    {
        #region 数据库字段

        public int OwnerUserID { get; set; }

        public string SectionName { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Backing field that makes a new section start out active.
        /// </summary>
        private bool isActive = true;

        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        public bool EnableSearch { get; set; }

        public DateTime DateCreated { get; set; }

        public DateTime MostRecentPostDate { get; set; }

        public int ThreadCount { get; set; }

        public int CommentCount { get; set; }

        public int Points { get; set; }

        public int HitTimes { get; set; }

        public int StageHitTimes { get; set; }

        #endregion

        private User owner = null;

        public User Owner
        {
            get
            {
                // A null result from Users.GetUser is not cached, so each access retries the
                // lookup; a cached user is not refreshed if OwnerUserID changes later.
                if (owner == null) owner = Users.GetUser(OwnerUserID, false);
                return owner;
            }
        }

        #region 扩展属性

        public bool EnableRating
        {
            // These switches are stored as bool.ToString() text and read with GetBool, passing
            // true as the default.
            get { return GetBool("EnableRating", true); }
            set { SetExtendedAttribute("EnableRating", value.ToString()); }
        }

        public bool EnableTrackback
        {
            get { return GetBool("EnableTrackback", true); }
            set { SetExtendedAttribute("EnableTrackback", value.ToString()); }
        }

        public bool EnableComments
        {
            get { return GetBool("EnableComments", true); }
            set { SetExtendedAttribute("EnableComments", value.ToString()); }
        }

        public bool EnableAggBugs
        {
            get { return GetBool("EnableAggBugs", true); }
            set { SetExtendedAttribute("EnableAggBugs", value.ToString()); }
        }

        public CommentModerationType ModerationType
        {
            get
            {
                CommentModerationType type;
                // The type is stored by enum name; an absent, empty or unrecognised value yields
                // CommentModerationType.None, and Enum.TryParse also accepts numeric text.
                return Enum.TryParse(GetString("ModerationType", string.Empty), out type) ? type : CommentModerationType.None;
            }
            set { SetExtendedAttribute("ModerationType", value.ToString()); }
        }

        #endregion
    }
}
