/*
 * Thin business layer over ClubDataProvider for club activities: an activity is created first to
 * obtain its ID, and that ID is then sent to a list of members.
 */
using System.Collections.Generic;

namespace DalroNia.Club
{
    /// <summary>
    /// 群组动态业务逻辑
    /// </summary>
    public static class ClubActivities
    {
        /// <summary>
        /// 创建群组动态，创建后 activity.ActivityID 为新动态的ID
        /// </summary>
        public static void CreateClubActivity(ClubActivity activity)
        {
            activity.ActivityID = ClubDataProvider.Instance().CreateClubActivity(activity);
        }

        /// <summary>
        /// 把群组动态发给群组的各成员
        /// </summary>
        public static void SendToClubMembers(int activityID, int applicationID, List<int> receiverUserIDs)
        {
            // A null or empty receiver list does nothing, so the provider is never called with no
            // recipients.
            if (receiverUserIDs == null || receiverUserIDs.Count == 0)
                return;
            ClubDataProvider.Instance().SendClubActivityToMembers(activityID, applicationID, receiverUserIDs);
        }
    }
}
