/*
 * Defines the data-access contract for users, roles, visits, application settings and
 * recommendations, and hands out one process-wide instance of it. Instance() builds that instance
 * on the first call from the provider entry named by UserDataProviderName in PRIBENIX.config,
 * through DataProviders.CreateInstance, and returns the same object on later calls. The concrete
 * subclass named by that entry's type supplies every abstract member.
 */
using DalroNia.Configuration;

namespace DalroNia.Common
{
    /// <summary>
    /// 用户数据提供者
    /// </summary>
    public abstract class UserDataProvider
    {
        /// <summary>
        /// PRIBENIX.config 中的提供者名称
        /// </summary>
        public static readonly string UserDataProviderName = "UserDataProvider";

        /// <summary>
        /// Holds the lazily created provider; it is written only under sync and read without
        /// locking once set.
        /// </summary>
        private static UserDataProvider _defaultInstance = null;
        private static readonly object sync = new object();

        /// <summary>
        /// 获取配置的实例
        /// </summary>
        public static UserDataProvider Instance()
        {
            // Double-checked creation: the outer test skips the lock once the instance exists, and
            // the inner test under sync stops two threads that both saw null from each building a
            // provider. If the configured type is not a UserDataProvider, the as-cast gives null,
            // nothing is kept, and each call repeats the creation and returns null.
            if (_defaultInstance == null)
            {
                lock (sync)
                {
                    if (_defaultInstance == null)
                        _defaultInstance = DataProviders.CreateInstance(PRIBENIXConfig.Instance().Providers[UserDataProviderName]) as UserDataProvider;
                }
            }
            return _defaultInstance;
        }

        /// <summary>
        /// 按用户ID（大于0时）或用户名获取用户及其角色，不存在时返回null
        /// </summary>
        public abstract User GetUser(int userID, string userName);

        /// <summary>
        /// 创建用户并加入注册用户角色，返回新用户的ID；用户名已存在时返回0
        /// </summary>
        public abstract int CreateUser(User user);

        /// <summary>
        /// 保存用户的主题与皮肤
        /// </summary>
        public abstract void UpdateThemeAppearance(User user);

        /// <summary>
        /// 保存用户的存储空间配额与已用空间
        /// </summary>
        public abstract void UpdateDatabaseQuota(User user);

        /// <summary>
        /// 记录一次个人空间的访问：点击数加一，访客（大于0且不是空间主人时）记入最近访客
        /// </summary>
        public abstract void CreateUserVisit(int userID, int visitorUserID);

        /// <summary>
        /// 符合查询的个人用户的ID（不分页时取全部）
        /// </summary>
        public abstract System.Collections.Generic.List<int> GetPersonUserIDs(PersonUserQuery query, out int totalRecords);

        /// <summary>
        /// 应用的角色（applicationID 为 -1 时取所有角色）
        /// </summary>
        public abstract System.Collections.Generic.List<Role> GetRoles(int applicationID);

        /// <summary>
        /// 站点停用的应用的ID
        /// </summary>
        public abstract System.Collections.Generic.List<int> GetDisabledApplicationIDs();

        /// <summary>
        /// 用户各应用的设置（按ApplicationID）
        /// </summary>
        public abstract System.Collections.Generic.Dictionary<int, UserApplicationSetting> GetUserApplicationSettings(int userID);

        /// <summary>
        /// 站点推荐的内容
        /// </summary>
        public abstract PagingDataSet<RecommendedItem> GetRecommendedItems(RecommendedItemQuery query);

        /// <summary>
        /// 站点推荐的类别
        /// </summary>
        public abstract RecommendationType GetRecommendationType(int typeID);
    }
}
