/*
 * A serializable record for one microblog post. Plain fields sit behind get/set properties and
 * hold the post's text, author, audit state, counters, media flags and posting details, plus link,
 * user-data, forward and media URL strings in the extension region. GetOriginalThread is the only
 * member that does work: it loads the referenced post through MicroBlogThreads each time it is
 * read. OwnerUserID and UserID are two names for one field, so either can read or set the author
 * ID.
 */
using System;
using DalroNia.Common;

namespace DalroNia.MicroBlog
{
    /// <summary>
    /// 帖子实体
    /// </summary>
    [Serializable]
    public class MicroBlogThread : PRIBENIXEntity
    {
        /// <summary>
        /// Primary key. Nothing in this class assigns it, so it stays 0 until a caller sets it.
        /// </summary>
        private int threadID;
        /// <summary>
        /// ID of the post this one refers back to. GetOriginalThread uses it for its lookup.
        /// </summary>
        private int originalThreadID;
        private int forwardedThreadID;
        private int ownerUserID;
        /// <summary>
        /// Starts as an empty string, not null, so Author reads as empty until assigned. The body
        /// field has no such default and stays null.
        /// </summary>
        private string author = string.Empty;
        private string body;
        /// <summary>
        /// Defaults to Success, so a new post counts as passed auditing unless a caller sets
        /// another status.
        /// </summary>
        private AuditingStatuses auditingStatus = AuditingStatuses.Success;
        /// <summary>
        /// Reply and forward counters start at zero, and their setters store whatever value they
        /// are given.
        /// </summary>
        private int replyCount = 0;
        private int forwardedCount = 0;
        /// <summary>
        /// The three media flags default to false and are independent of each other, so more than
        /// one may be true at once.
        /// </summary>
        private bool hasPhoto;
        private bool hasVideo;
        private bool hasMusic;
        /// <summary>
        /// Defaults to the enum's zero value, which in PostModes is Web.
        /// </summary>
        private PostModes postMode;
        /// <summary>
        /// Empty rather than null by default, as is userHostAddress below.
        /// </summary>
        private string postSource = string.Empty;
        private string userHostAddress = string.Empty;
        /// <summary>
        /// Holds DateTime.MinValue until a caller sets it.
        /// </summary>
        private DateTime dateCreated;
        #region 扩展属性

        /// <summary>
        /// 同步到微博的链接
        /// </summary>
        private string _linkBody;
        /// <summary>
        /// 同步到微博的用户名
        /// </summary>
        private string _userDataBody;

        /// <summary>
        /// 转发的内容
        /// </summary>
        private string _forwardBody;
        /// <summary>
        /// 比较小的视频截图
        /// </summary>
        private string _thumbnailUrl;
        /// <summary>
        /// 中等大小的截图
        /// </summary>
        private string _playUrl;
        #endregion
        /// <summary>
        /// 主键ID
        /// </summary>
        public int ThreadID
        {
            get { return threadID; }
            set { threadID = value; }
        }

        /// <summary>
        /// 同步到微博的链接
        /// </summary>
        public string LinkBody
        {
            set { _linkBody = value; }
            get { return _linkBody; }
        }
        /// <summary>
        /// 同步到微博的用户名
        /// </summary>
        public string UserDataBody
        {
            set { _userDataBody = value; }
            get { return _userDataBody; }
        }

        /// <summary>
        /// 转发的内容
        /// </summary>
        public string ForwardBody
        {
            set { _forwardBody = value; }
            get { return _forwardBody; }
        }
        /// <summary>
        /// 针对于第一次发布的微博，进行遍历，ID=被转发微博ID
        /// </summary>
        public int OriginalThreadID
        {
            get { return originalThreadID; }
            set { originalThreadID = value; }
        }
        /// <summary>
        /// 比较小的视频截图
        /// </summary>
        public string ThumbnailUrl
        {
            set { _thumbnailUrl = value; }
            get { return _thumbnailUrl; }
        }
        /// <summary>
        /// 中等大小的截图
        /// </summary>
        public string PlayUrl
        {
            set { _playUrl = value; }
            get { return _playUrl; }
        }
        /// <summary>
        /// 表示作为转发操作的主键ID
        /// </summary>
        public int ForwardedThreadID
        {
            get { return forwardedThreadID; }
            set { forwardedThreadID = value; }
        }

        /// <summary>
        /// 作者的ID
        /// </summary>
        public int OwnerUserID
        {
            get { return ownerUserID; }
            set { ownerUserID = value; }
        }

        /// <summary>
        /// 作者的ID
        /// </summary>
        public int UserID
        {
            // Alias of OwnerUserID. Both properties read and write ownerUserID, so a change
            // through one shows through the other.
            get { return ownerUserID; }
            set { ownerUserID = value; }
        }

        /// <summary>
        /// 作者的用户名
        /// </summary>
        public string Author
        {
            get { return author; }
            set { author = value; }
        }

        /// <summary>
        /// 帖子的内容
        /// </summary>
        public string Body
        {
            get { return body; }
            set { body = value; }
        }

        /// <summary>
        /// 审核状态
        /// </summary>
        public AuditingStatuses AuditingStatus
        {
            get { return auditingStatus; }
            set { auditingStatus = value; }
        }

        /// <summary>
        /// 评论计数,表示当前帖子评论量
        /// </summary>
        public int ReplyCount
        {
            get { return replyCount; }
            set { replyCount = value; }
        }

        /// <summary>
        /// 转发的个数，对应当前帖子被转发的数量
        /// </summary>
        public int ForwardedCount
        {
            get { return forwardedCount; }
            set { forwardedCount = value; }
        }

        /// <summary>
        /// 是否存在照片
        /// </summary>
        public bool HasPhoto
        {
            get { return hasPhoto; }
            set { hasPhoto = value; }
        }

        /// <summary>
        /// 是否存在视频
        /// </summary>
        public bool HasVideo
        {
            get { return hasVideo; }
            set { hasVideo = value; }
        }

        /// <summary>
        /// 是否存在音乐
        /// </summary>
        public bool HasMusic
        {
            get { return hasMusic; }
            set { hasMusic = value; }
        }

        /// <summary>
        /// 发布方式
        /// </summary>
        public PostModes PostMode
        {
            get { return postMode; }
            set { postMode = value; }
        }

        /// <summary>
        /// 发布来源,v1为手机网站触屏
        /// </summary>
        public string PostSource
        {
            get { return postSource; }
            set { postSource = value; }
        }

        /// <summary>
        /// 用户IP地址
        /// </summary>
        public string UserHostAddress
        {
            get { return userHostAddress; }
            set { userHostAddress = value; }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime DateCreated
        {
            get { return dateCreated; }
            set { dateCreated = value; }
        }

        /// <summary>
        /// 根据原始的帖子ID来获取帖子详细信息
        /// </summary>
        public MicroBlogThread GetOriginalThread
        {
            // Calls MicroBlogThreads.GetThread on every read and stores nothing on the entity, so
            // each read repeats the lookup. The false argument is passed through unchanged.
            get { return MicroBlogThreads.GetThread(originalThreadID, false); }
        }
    }
}
