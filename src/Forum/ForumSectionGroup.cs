/*
 * A named, ordered group of sections with thread and post totals, tied to an owner and a present
 * area.
 */
using System;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛分区：属于某个呈现区域的拥有者（站点频道或群组）的一组版块
    /// </summary>
    [Serializable]
    public class ForumSectionGroup
    {
        public int GroupID { get; set; }

        /// <summary>
        /// 拥有者ID（群组分区为 ClubID）
        /// </summary>
        public int OwnerID { get; set; }

        public string GroupName { get; set; }

        /// <summary>
        /// 呈现区域ID
        /// </summary>
        public int PresentAreaID { get; set; }

        public int ThreadCount { get; set; }

        public int PostCount { get; set; }

        public int DisplayOrder { get; set; }
    }
}
