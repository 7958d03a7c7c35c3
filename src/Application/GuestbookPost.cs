/*
 * Guestbook post data plus the query object used to list posts. GuestbookPostQuery carries the
 * filter, paging and sort settings and folds them into a cache key string. GuestbookPost is a
 * serializable record with tree fields (parent, parent list, depth, child count) and moderation
 * state.
 */
#region using

using System;
using DalroNia.Common;
using DalroNia.Configuration;

#endregion

namespace DalroNia.Application
{
    /// <summary>
    /// Values are 0, 1 and 3; no member has the value 2.
    /// </summary>
    public enum GuestBookPostModerationTypes
    {
        None = 0,
        Anonymous = 1,
        All = 3
    }

    /// <summary>
    /// 访客记录查询条件
    /// </summary>
    public class GuestbookPostQuery
    {
        public GuestbookPostQuery()
        {

        }

        public int GuestBookID = -1;

        /// <summary>
        /// Read from the site settings each time a query object is constructed, so a change to the
        /// settings affects only queries created afterwards.
        /// </summary>
        public AuditingStatusesForDisplay? AuditingStatusForDisplay = SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay;

        public ApprovalStatuses? ApprovalStatus = null;

        public int AuthorUserID = -1;

        public SortOrder SortOrder = SortOrder.Descending;

        private int pageIndex = 1;
        /// <summary>
        /// Reads never return less than 1: after setting 0 or -5 the getter returns 1, while the
        /// stored field keeps the raw value.
        /// </summary>
        public int PageIndex
        {
            get { return (pageIndex < 1) ? 1 : pageIndex; }
            set { pageIndex = value; }
        }

        public int PageSize = 20;

        public bool EnablePaging = true;

        public int MaxRecords = -1;

        /// <summary>
        /// Every filter, paging and sort field appears in the key, so a field added to the query
        /// must also be added here, or two different queries would share a cached result. A null
        /// nullable prints as an empty string, and because PageIndex is read through its getter,
        /// page 0 and page 1 yield the same key.
        /// </summary>
        public string CacheKey
        {
            get { return string.Format("GuestbookPosts::GuestBookID:{0}-AuditingStatusForDisplay:{1}-ApprovalStatus:{2}-AuthorUserID:{3}-PI:{4}-PS:{5}-EnablePaging:{6}-MaxRecords:{7}-SortOrder:{8}"
                , this.GuestBookID, this.AuditingStatusForDisplay.ToString(), this.ApprovalStatus.ToString(), this.AuthorUserID, this.PageIndex, this.PageSize, this.EnablePaging, this.MaxRecords, (int)this.SortOrder); }
        }
    }

    
    #region GuestbookPost 访客留言

    /// <summary>
    /// Serializable, so every field below is part of the serialized form.
    /// </summary>
    [Serializable]
    public class GuestbookPost : ExtendedAttributes
    {
        public GuestbookPost()
        { }

        private int postID;
        public int PostID
        {
            get { return postID; }
            set { postID = value; }
        }

        /// <summary>
        /// 0 is the initial value, set before any parent is assigned.
        /// </summary>
        private int parentID = 0;
        public int ParentID
        {
            get { return parentID; }
            set { parentID = value; }
        }

        private string parentIDList;
        public string ParentIDList
        {
            get { return parentIDList; }
            set { parentIDList = value; }
        }

        private int depth = 0;
        public int Depth
        {
            get { return depth; }
            set { depth = value; }
        }

        private int childCount = 0;
        public int ChildCount
        {
            get { return childCount; }
            set { childCount = value; }
        }

        private int guestBookID;
        public int GuestbookID
        {
            get { return guestBookID; }
            set { guestBookID = value; }
        }

        private int userID = 0;
        public int UserID
        {
            get { return userID; }
            set { userID = value; }
        }

        private string author = string.Empty;
        public string Author
        {
            get { return author; }
            set { author = value; }
        }

        private string subject = string.Empty;
        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        private string body;
        public string Body
        {
            get { return body; }
            set { body = value; }
        }

        /// <summary>
        /// A new post starts out approved, both through this flag and through AuditingStatus, until
        /// a caller changes them.
        /// </summary>
        private bool isApproved = true;
        public bool IsApproved
        {
            get { return isApproved; }
            set { isApproved = value; }
        }

        private AuditingStatuses auditingStatus = AuditingStatuses.Approved;
        public AuditingStatuses AuditingStatus
        {
            get { return auditingStatus; }
            set { auditingStatus = value; }
        }

        private string userHostAddress;
        public string UserHostAddress
        {
            get { return userHostAddress; }
            set { userHostAddress = value; }
        }

        private DateTime postDate;
        public DateTime PostDate
        {
            get { return postDate; }
            set { postDate = value; }
        }

    }

    public delegate void GuestbookPostEventHandler(GuestbookPost post, GlobalEventArgs e);
    #endregion
}
