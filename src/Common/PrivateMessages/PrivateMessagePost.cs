using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 私信的一条回复
    /// </summary>
    [Serializable]
    public class PrivateMessagePost
    {
        /// <summary>
        /// 回复ID
        /// </summary>
        public int PostID { get; set; }

        /// <summary>
        /// 所属私信（会话）ID
        /// </summary>
        public int ThreadID { get; set; }

        /// <summary>
        /// 被回复的回复ID
        /// </summary>
        public int ParentPostID { get; set; }

        /// <summary>
        /// 作者UserID
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// 作者
        /// </summary>
        public string Author { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// 发表时间
        /// </summary>
        public DateTime PostDate { get; set; }
    }
}
