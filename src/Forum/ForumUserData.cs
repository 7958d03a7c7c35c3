/*
 * Holds one user's forum data, with thread and post counts, experience points and signature, as a
 * serializable data object.
 */
using System;

namespace DalroNia.Forum
{
    /// <summary>
    /// 用户的论坛数据
    /// </summary>
    [Serializable]
    public class ForumUserData
    {
        public int UserID { get; set; }

        public int ThreadCount { get; set; }

        public int ExperiencePoints { get; set; }

        public string Signature { get; set; }

        public int PostCount { get; set; }
    }
}
