/*
 * Serializable event record, loaded by the SQL provider and cached by EventThreads. ClubID decides
 * ownership: IsClubEvent is true only for a positive ClubID, so 0 marks a personal event.
 * BodyForDataTransmission is a second name for Body and reads and writes the same value.
 */
using System;
using DalroNia.Common;

namespace DalroNia.Event
{
    /// <summary>
    /// 活动
    /// </summary>
    [Serializable]
    public class EventThread
    {
        #region 属性

        public int EventID { get; set; }
        public string EventName { get; set; }
        /// <summary>
        /// 发起人
        /// </summary>
        public int UserID { get; set; }
        public string Author { get; set; }
        /// <summary>
        /// 圈子活动所属圈子（0为个人活动）
        /// </summary>
        public int ClubID { get; set; }
        /// <summary>
        /// Computed rather than stored: ClubID 12 gives true, while 0 or any negative value gives
        /// false.
        /// </summary>
        public bool IsClubEvent { get { return ClubID > 0; } }
        public int SiteCategoryID { get; set; }
        public string AreaCode { get; set; }
        public bool IsPublic { get; set; }
        public bool IsOnlyAllowClubMemberSignUp { get; set; }
        public bool IsAllowAnonymousUserSignUp { get; set; }
        public bool AllowMemberInviteFriend { get; set; }
        public bool AllowMemberUploadPhoto { get; set; }
        public EventStatuses EventStatus { get; set; }
        /// <summary>
        /// 人数限制（0为不限）
        /// </summary>
        public int LimitCount { get; set; }
        /// <summary>
        /// 剩余名额
        /// </summary>
        public int SurplusCount { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public DateTime SignEndTime { get; set; }
        public string Location { get; set; }
        public string PayDescription { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// 持久化时传递的内容
        /// </summary>
        public string BodyForDataTransmission
        {
            // There is no separate field, so setting this replaces Body.
            get { return Body; }
            set { Body = value; }
        }
        /// <summary>
        /// Read back as an integer cast to AuditingStatuses. EventThreads compares it with a new
        /// status to decide point changes and whether deletion reduces points.
        /// </summary>
        public AuditingStatuses AuditingStatus { get; set; }
        public int MemberCount { get; set; }
        public int FavoriteCount { get; set; }
        public int FeaturedPhotoID { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime LastModified { get; set; }

        #endregion
    }
}
