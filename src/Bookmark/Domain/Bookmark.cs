/*
 * Holds one bookmark: its URL, title, thumbnail, body, visibility, auditing status, owner and
 * creation date, along with counters for users, hits, comments and votes, its site category and
 * its tags. A bookmark can start empty and be filled through its properties. It can also be built
 * from a UserBookmark, which copies ten of those values and leaves the counters, category and tags
 * at their defaults. SiteCategory is not stored: it is looked up from SiteCategoryID on every
 * read. Tags is created the first time it is needed.
 */
using System;
using System.Collections.Generic;
using DalroNia.Application;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.Bookmark
{
	/// <summary>
	/// 书签信息域对象类
	/// </summary>
	public class Bookmark 
	{
		
		int bookmarkID;
        string bookmarkUrl;
        string title = string.Empty;
        string thumbnailUrl = string.Empty;
        string body = string.Empty;
        DateTime dateCreated;

        /// <summary>
        /// A new bookmark is public and already has auditing status Success until a caller or the
        /// UserBookmark constructor sets something else.
        /// </summary>
        bool isPublic = true;
        AuditingStatuses auditingStatus = AuditingStatuses.Success;

        int userID;
        string author = string.Empty;

        int siteCategoryID;
        /// <summary>
        /// userCount starts at 1 while every other counter starts at 0, so a fresh bookmark reads
        /// as one user with no hits, comments or votes.
        /// </summary>
        int userCount = 1;
        int hitTimes = 0;
        int dayHitTimes = 0;
        int weekHitTimes = 0;
        int commentCount = 0;
        int backerCount = 0;
        int dissenterCount = 0;
        /// <summary>
        /// Stays null until Tags is first read or set; the Tags getter replaces null with an empty
        /// list.
        /// </summary>
        private List<UserTag> tags = null;

        public Bookmark()
        {
            
        }

        /// <summary>
        /// Copies identity, content, visibility, auditing status, owner and date from the user
        /// bookmark. The hit, comment and vote counters keep their field defaults and
        /// siteCategoryID stays 0, so SiteCategory returns null until SiteCategoryID is set.
        /// </summary>
        public Bookmark(UserBookmark userBookmark)
        {
            this.bookmarkID = userBookmark.BookmarkID;
            this.bookmarkUrl = userBookmark.BookmarkUrl;
            this.thumbnailUrl = userBookmark.ThumbnailUrl;
            this.title = userBookmark.Title;
            this.body = userBookmark.Body;
            this.isPublic = userBookmark.IsPublic;
            this.auditingStatus = userBookmark.AuditingStatus;
            this.userID = userBookmark.UserID;
            this.author = userBookmark.Author;
            this.dateCreated = userBookmark.DateCreated;
        }

        #region 属性定义
		/// <summary>
		///书签ID
		/// </summary>
		public int BookmarkID
		{
			get{return bookmarkID;}
			set{bookmarkID=value;}
		}
        /// <summary>
        /// 书签URL
        /// </summary>
        public string BookmarkUrl
        {
            get { return bookmarkUrl; }
            set { bookmarkUrl = value; }
        }
		/// <summary>
		/// 来源(URL)标题
		/// </summary>
		public string Title
		{
			get{return title;}
			set{title=value;}
		}
		/// <summary>
		/// 网页缩略图
		/// </summary>
		public string ThumbnailUrl
		{
			get{return thumbnailUrl;}
			set{thumbnailUrl=value;}
		}
		/// <summary>
		/// 内容
		/// </summary>
		public string Body
		{
			get{return body;}
			set{body=value;}
		}
		/// <summary>
		/// 是否公开书签
		/// </summary>
		public bool IsPublic
		{
			get{return isPublic;}
			set{isPublic=value;}
		}
		/// <summary>
		/// 审核状态
		/// </summary>
        public AuditingStatuses AuditingStatus
		{
			get{return auditingStatus;}
			set{auditingStatus=value;}
		}
		/// <summary>
		/// 用户标识
		/// </summary>
		public int UserID
		{
			get{return userID;}
			set{userID=value;}
		}
        /// <summary>
        /// 作者
        /// </summary>
        public string Author
        {
            get { return author; }
            set { author = value; }
        }
		/// <summary>
		/// 日期
		/// </summary>
		public DateTime DateCreated
		{
			get{return dateCreated;}
			set{dateCreated=value;}
		}
		/// <summary>
		/// 点击人数
		/// </summary>
		public int UserCount
		{
			get{return userCount;}
			set{userCount=value;}
		}
		/// <summary>
		/// 点击数
		/// </summary>
		public int HitTimes
		{
			get{return hitTimes;}
			set{hitTimes=value;}
		}
		/// <summary>
		/// 日点击数
		/// </summary>
		public int DayHitTimes
		{
			get{return dayHitTimes;}
			set{dayHitTimes=value;}
		}
		/// <summary>
		/// 周点击数
		/// </summary>
		public int WeekHitTimes
		{
			get{return weekHitTimes;}
			set{weekHitTimes=value;}
		}
		/// <summary>
		/// 留言数
		/// </summary>
		public int CommentCount
		{
			get{return commentCount;}
			set{commentCount=value;}
		}
		/// <summary>
		/// 赞扬数
		/// </summary>
		public int BackerCount
		{
			get{return backerCount;}
			set{backerCount=value;}
		}
		/// <summary>
		/// 反对数
		/// </summary>
		public int DissenterCount
		{
			get{return dissenterCount;}
			set{dissenterCount=value;}
		}
		/// <summary>
		/// 分类ID
		/// </summary>
		public int SiteCategoryID
		{
			get{return this.siteCategoryID;}
			set{siteCategoryID=value;}
		}

        /// <summary>
        /// 书签站点分类
        /// </summary>
        public SiteCategory SiteCategory
        {
            get
            {
                // IDs of 0 or below mean no category and give null without any lookup. Any other
                // ID is fetched from the bookmark application's SiteCategories on every read and
                // nothing is cached here, so a changed SiteCategoryID takes effect at once.
                if (SiteCategoryID > 0)
                    return SiteCategories.Instance(ApplicationIDs.Instance().Bookmark()).Get(SiteCategoryID);
                else
                    return null;
            }
        }
        /// <summary>
        /// 标签
        /// </summary>
        public List<UserTag> Tags
        {
            get
            {
                // A null list is replaced here, so the getter never returns null, even after Tags
                // was set to null; the new list is kept in the field, so callers can add tags
                // straight to the returned list.
                if (this.tags == null)
                    this.tags = new List<UserTag>();
                return tags;
            }
            set
            {
                tags = value;
            }
        }
        #endregion
		
	}
}
