/*
 * Abstract source of per-user privacy levels; the static constructor builds the configured
 * provider once, and Instance returns that same object.
 */
using System.Collections.Generic;

using DalroNia.Configuration;

namespace DalroNia.Common
{
    /// <summary>
    /// 用户隐私设置的数据提供者
    /// </summary>
    public abstract class PrivacyDataProvider
    {
        public static readonly string PrivacyDataProviderName = "PrivacyDataProvider";

        private static PrivacyDataProvider _defaultInstance = null;

        static PrivacyDataProvider()
        {
            // Runs once, when the type is first used; a configured type that is not a
            // PrivacyDataProvider leaves the instance null.
            _defaultInstance = DataProviders.CreateInstance(PRIBENIXConfig.Instance().Providers[PrivacyDataProviderName]) as PrivacyDataProvider;
        }

        public static PrivacyDataProvider Instance()
        {
            return _defaultInstance;
        }

        /// <summary>
        /// 获取用户的隐私设置：隐私项 → 公开程度
        /// </summary>
        public abstract Dictionary<string, int> GetUserPrivacySettings(int userID);
    }
}
