using System;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛版块组（频道论坛或某圈子的论坛）
    /// </summary>
    [Serializable]
    public class ForumSectionGroup
    {
        public int GroupID { get; set; }

        /// <summary>
        /// 所有者ID（圈子ID，频道为0）
        /// </summary>
        public int OwnerID { get; set; }

        public string GroupName { get; set; }

        public int PresentAreaID { get; set; }

        public int ThreadCount { get; set; }

        public int PostCount { get; set; }

        public int DisplayOrder { get; set; }
    }
}
