using System;
using System.Collections.Generic;
using DalroNia.Common;
using DalroNia.Application;

namespace DalroNia.Blog
{
    /// <summary>
    /// 博客日志
    /// </summary>
    [Serializable]
    public class BlogThread : ExtendedAttributes
    {
        #region 数据库字段

        public int ThreadID { get; set; }

        public int OwnerUserID { get; set; }

        public string Author { get; set; }

        public string Subject { get; set; }

        private string body = null;

        /// <summary>
        /// 用于在数据库与应用之间传递的内容（未经显示处理）
        /// </summary>
        public string BodyForDataTransmission
        {
            get { return body; }
            set { body = value; }
        }

        public string Excerpt { get; set; }

        public int BlogThreadTypeID { get; set; }

        public PrivacyStatuses PrivacyStatus { get; set; }

        public int SiteCategoryID { get; set; }

        public int UserCategoryID { get; set; }

        public bool IsEssential { get; set; }

        public int SpecialOrder { get; set; }

        public DateTime StickyDate { get; set; }

        public AuditingStatuses AuditingStatus { get; set; }

        public string UserHostAddress { get; set; }

        public DateTime PostDate { get; set; }

        public DateTime LastRepliedDate { get; set; }

        public int CommentCount { get; set; }

        public int HitTimes { get; set; }

        public int TotalRatings { get; set; }

        #endregion

        /// <summary>
        /// 日志内容；body 未加载时从数据库读取
        /// </summary>
        public string GetBody(bool readFromWriteDB)
        {
            if (body == null && ThreadID > 0)
                body = BlogDataProvider.Instance().GetBlogThreadBody(ThreadID, readFromWriteDB);
            return body;
        }

        /// <summary>
        /// 日志内容
        /// </summary>
        public string Body
        {
            get { return GetBody(false); }
            set { body = value; }
        }

        private List<UserTag> tags = null;

        /// <summary>
        /// 日志的用户标签
        /// </summary>
        public List<UserTag> Tags
        {
            get
            {
                if (tags == null && ThreadID > 0)
                    tags = BlogThreadTagManager.Instance().GetUserTagsOfItem(ThreadID, true);
                return tags;
            }
            set { tags = value; }
        }

        /// <summary>
        /// 是否公开
        /// </summary>
        public bool IsPublic
        {
            get { return PrivacyStatus == PrivacyStatuses.Public; }
            set { PrivacyStatus = value ? PrivacyStatuses.Public : PrivacyStatuses.Draft; }
        }

        private User owner = null;

        public User Owner
        {
            get
            {
                if (owner == null) owner = Users.GetUser(OwnerUserID, false);
                return owner;
            }
        }

        #region 扩展属性

        /// <summary>
        /// 访问密码
        /// </summary>
        public string Password
        {
            get { return GetString("Password", string.Empty); }
            set { SetExtendedAttribute("Password", value); }
        }

        public bool EnableRatings
        {
            get { return GetBool("EnableRatings", true); }
            set { SetExtendedAttribute("EnableRatings", value.ToString()); }
        }

        public bool EnableTrackBacks
        {
            get { return GetBool("EnableTrackBacks", true); }
            set { SetExtendedAttribute("EnableTrackBacks", value.ToString()); }
        }

        public CommentModerationType ModerationType
        {
            get
            {
                CommentModerationType type;
                return Enum.TryParse(GetString("ModerationType", string.Empty), out type) ? type : CommentModerationType.None;
            }
            set { SetExtendedAttribute("ModerationType", value.ToString()); }
        }

        /// <summary>
        /// 是否禁止评论
        /// </summary>
        public bool IsLocked
        {
            get { return GetBool("IsLocked", false); }
            set { SetExtendedAttribute("IsLocked", value.ToString()); }
        }

        #endregion
    }
}
