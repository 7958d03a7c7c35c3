using System.Collections.Generic;

namespace DalroNia.Common
{
    /// <summary>
    /// 好友：好友列表及好友关系链
    /// </summary>
    public static class Friends
    {
        /// <summary>
        /// 获取用户的好友ID
        /// </summary>
        public static List<int> GetFriendUserIDs(int userID)
        {
            // This passes straight through to the configured provider, which runs its query on
            // every call.
            return FriendDataProvider.Instance().GetFriendUserIDs(userID);
        }

        /// <summary>
        /// 获取用户在 maxDepth 度以内（1 为好友，2 含好友的好友……）可以到达的用户，近者在前
        /// </summary>
        /// <param name="userID">出发的用户</param>
        /// <param name="maxDepth">最大度数</param>
        /// <param name="cacheable">是否可以使用缓存（调用方都传 false：总是从数据库读取）</param>
        public static List<FriendConnectPath> GetConnectPaths(int userID, int maxDepth, bool cacheable)
        {
            // maxDepth is passed through unchecked. Its meaning and the nearest-first order come
            // from the provider.
            return FriendDataProvider.Instance().GetConnectPaths(userID, maxDepth);
        }
    }
}
