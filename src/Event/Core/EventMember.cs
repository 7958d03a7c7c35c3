/*
 * Serializable record of one user's membership in one event, with approval and manager flags.
 * EventMembers caches it per event and user.
 */
using System;

namespace DalroNia.Event
{
    /// <summary>
    /// 活动成员
    /// </summary>
    [Serializable]
    public class EventMember
    {
        public int MemberID { get; set; }
        public int EventID { get; set; }
        public int UserID { get; set; }
        public bool IsApproved { get; set; }
        public bool IsManager { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
