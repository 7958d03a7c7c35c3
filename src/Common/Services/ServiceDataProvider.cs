/*
 * Abstract data layer for notices, activities, points and areas. There is one lazily created
 * instance, of the provider configured under ServiceDataProviderName. Callers get it through
 * Instance() and use the abstract members, which the SQL provider implements.
 */
using System.Collections.Generic;

using DalroNia.Configuration;

namespace DalroNia.Common
{
    /// <summary>
    /// 公共服务（提醒、动态、积分、地区）的数据提供者
    /// </summary>
    public abstract class ServiceDataProvider
    {
        /// <summary>
        /// PRIBENIX.config 中的提供者名称
        /// </summary>
        public static readonly string ServiceDataProviderName = "ServiceDataProvider";

        /// <summary>
        /// Created on first use and shared by all callers for the rest of the process.
        /// </summary>
        private static ServiceDataProvider _defaultInstance = null;
        private static readonly object sync = new object();

        /// <summary>
        /// 获取配置的实例
        /// </summary>
        public static ServiceDataProvider Instance()
        {
            // Double-checked: the outer test skips the lock once the instance exists. The inner
            // test stops two threads that both saw null from each creating an instance. If the
            // configured type is not a ServiceDataProvider, the as-cast gives null and creation is
            // tried again on the next call.
            if (_defaultInstance == null)
            {
                lock (sync)
                {
                    if (_defaultInstance == null)
                        _defaultInstance = DataProviders.CreateInstance(PRIBENIXConfig.Instance().Providers[ServiceDataProviderName]) as ServiceDataProvider;
                }
            }
            return _defaultInstance;
        }

        #region 提醒

        public abstract List<NoticeItem> GetNoticeItems();

        public abstract void CreateNoticeRecord(NoticeRecord record);

        public abstract UserNoticeSettings GetUserNoticeSettings(int userID);

        #endregion

        #region 动态

        public abstract List<ActivityItem> GetActivityItems();

        public abstract void CreateUserActivity(UserActivity activity);

        public abstract void CreateFriendActivity(FriendActivity activity, List<int> receiverUserIDs);

        public abstract UserActivitySettings GetUserActivitySettings(int userID);

        /// <summary>
        /// 用户的好友的UserID
        /// </summary>
        public abstract List<int> GetFriendUserIDs(int userID);

        #endregion

        #region 积分

        public abstract List<UserPointItemRole> GetUserPointItemRoles();

        public abstract void CreateUserPointRecords(List<UserPointRecord> records);

        #endregion

        #region 地区

        public abstract List<Area> GetAreas();

        #endregion
    }
}
