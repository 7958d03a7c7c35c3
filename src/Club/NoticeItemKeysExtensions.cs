using DalroNia.Configuration;

namespace DalroNia.Club
{
    /// <summary>
    /// extensions of <see cref="NoticeItemKeys"/> for Club
    /// </summary>
    public static class NoticeItemKeysExtensions
    {
        /// <summary>
        /// 被邀请加入群组
        /// </summary>
        public static string InvitedJoinClub(this NoticeItemKeys noticeItemKeys)
        {
            // An extension method lets club code add this key without changing NoticeItemKeys.
            return "InvitedJoinClub";
        }
    }
}
