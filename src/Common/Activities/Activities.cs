/*
 * Static entry points for user and friend activities that pass the work to ServiceDataProvider.
 * Activity items are the only state kept: they are fetched on the first lookup and then served
 * from a dictionary for the life of the process.
 */
using System.Collections.Generic;

namespace DalroNia.Common
{
    /// <summary>
    /// 用户动态与好友动态
    /// </summary>
    public static class Activities
    {
        private static Dictionary<string, ActivityItem> items = null;

        /// <summary>
        /// 获取动态项，不存在时返回null
        /// </summary>
        public static ActivityItem GetActivityItem(string itemKey)
        {
            // The dictionary is built in a local variable and assigned only when it is complete,
            // so another caller never sees a partly filled one; if two rows share an ItemKey, the
            // later row wins.
            if (items == null)
            {
                Dictionary<string, ActivityItem> loaded = new Dictionary<string, ActivityItem>();
                foreach (ActivityItem item in ServiceDataProvider.Instance().GetActivityItems())
                    loaded[item.ItemKey] = item;
                items = loaded;
            }
            ActivityItem result;
            // A missing key gives null; a null itemKey makes TryGetValue throw
            // ArgumentNullException.
            return items.TryGetValue(itemKey, out result) ? result : null;
        }

        /// <summary>
        /// 创建用户动态
        /// </summary>
        public static void CreateUserActivity(UserActivity activity)
        {
            ServiceDataProvider.Instance().CreateUserActivity(activity);
        }

        /// <summary>
        /// 把好友动态发给各接收者
        /// </summary>
        public static void CreateFriendActivity(FriendActivity activity, List<int> receiverUserIDs)
        {
            // Null or empty receiver lists stop here, so the provider is never called with no one
            // to send to.
            if (receiverUserIDs == null || receiverUserIDs.Count == 0)
                return;
            ServiceDataProvider.Instance().CreateFriendActivity(activity, receiverUserIDs);
        }

        /// <summary>
        /// 获取用户的动态设置
        /// </summary>
        public static UserActivitySettings GetUserActivitySettings(int userID)
        {
            return GetUserActivitySettings(userID, true);
        }

        /// <summary>
        /// 获取用户的动态设置（没有设置时全部允许）
        /// </summary>
        public static UserActivitySettings GetUserActivitySettings(int userID, bool isCacheable)
        {
            return ServiceDataProvider.Instance().GetUserActivitySettings(userID);
        }

        /// <summary>
        /// 应当收到该用户此项好友动态的用户：其好友
        /// </summary>
        public static List<int> GetFriendActivityReceiverUserIDsFromFriends(User user, string itemKey)
        {
            return ServiceDataProvider.Instance().GetFriendUserIDs(user.UserID);
        }
    }
}
