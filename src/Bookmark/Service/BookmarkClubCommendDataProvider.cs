/*
 * Gives the club commend data layer one bookmark-specific instance chosen by configuration. Before
 * the class is first used, its static constructor looks up the provider entry named
 * BookmarkClubCommendDataProvider in PRIBENIXConfig and creates it through
 * DataProviders.CreateInstance. Instance() then returns that stored object.
 */
using System.Configuration.Provider;
using DalroNia.Club;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Bookmark
{
	/// <summary>
	/// 书签推介的数据操作类，此类为抽象类。
	/// </summary>
	public abstract class BookmarkClubCommendDataProvider : ClubCommendDataProvider
	{
        public static readonly string BookmarkClubCommendDataProviderName = "BookmarkClubCommendDataProvider"; 
		
        private static SqlBookmarkClubCommendDataProvider _defaultInstance = null;

		static BookmarkClubCommendDataProvider()
		{
            CreateDefaultCommonProvider();
		}

        /// <summary>
        /// 默认实例
        /// </summary>
        public static BookmarkClubCommendDataProvider Instance()
        {
            return _defaultInstance;
        }

        /// <summary>
        /// 创建默认的推介内容信息的数据操作类
        /// </summary>
        private static void CreateDefaultCommonProvider()
        {
            PRIBENIXConfig pribenixConfig = PRIBENIXConfig.Instance();
            Provider provider = pribenixConfig.Providers[BookmarkClubCommendDataProviderName];

            // The as cast keeps the object only if it is a SqlBookmarkClubCommendDataProvider; any
            // other type leaves the default instance null.
            _defaultInstance = DataProviders.CreateInstance(provider) as SqlBookmarkClubCommendDataProvider;

        }
	}
}
