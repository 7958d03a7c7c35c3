/*
 * Links a user to a section as moderator, with names for display and a flag for moderation
 * inherited from a parent section.
 */
using System;

namespace DalroNia.Forum
{
    /// <summary>
    /// 版主
    /// </summary>
    [Serializable]
    public class ForumModerator
    {
        public int SectionID { get; set; }

        public int UserID { get; set; }

        /// <summary>
        /// 是否继承自上级版块
        /// </summary>
        public bool Inherited { get; set; }

        public string UserName { get; set; }

        public string CommonName { get; set; }

        public string NickName { get; set; }
    }
}
