/*
 * Abstract source of friend lists and multi-step friend connections. One shared instance is
 * created lazily from the provider entry named FriendDataProvider in the platform configuration.
 */
using System.Collections.Generic;
using DalroNia.Configuration;

namespace DalroNia.Common
{
    /// <summary>
    /// 好友数据提供者
    /// </summary>
    public abstract class FriendDataProvider
    {
        /// <summary>
        /// PRIBENIX.config 中的提供者名称
        /// </summary>
        public static readonly string FriendDataProviderName = "FriendDataProvider";

        private static FriendDataProvider _defaultInstance = null;
        private static readonly object sync = new object();

        /// <summary>
        /// 获取配置的实例
        /// </summary>
        public static FriendDataProvider Instance()
        {
            if (_defaultInstance == null)
            {
                lock (sync)
                {
                    // Checked again inside the lock so that racing first calls create one
                    // instance; if the created object is not a FriendDataProvider, the field stays
                    // null and the next call tries again.
                    if (_defaultInstance == null)
                        _defaultInstance = DataProviders.CreateInstance(PRIBENIXConfig.Instance().Providers[FriendDataProviderName]) as FriendDataProvider;
                }
            }
            return _defaultInstance;
        }

        /// <summary>
        /// 获取用户的好友ID
        /// </summary>
        public abstract List<int> GetFriendUserIDs(int userID);

        /// <summary>
        /// 获取用户在 maxDepth 度以内可以到达的用户，近者在前
        /// </summary>
        public abstract List<FriendConnectPath> GetConnectPaths(int userID, int maxDepth);
    }
}
