/*
 * Makes the user category data layer available for bookmarks as one configured instance. Before
 * the class is first used, its static constructor reads the UserBookmarkCategoryDataProvider entry
 * from PRIBENIXConfig and creates the implementation through DataProviders.CreateInstance.
 * Instance() returns that object, or null when the created object is not a
 * UserBookmarkCategoryDataProvider.
 */
using System.Configuration.Provider;
using DalroNia.Application;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Bookmark
{	
	public abstract class UserBookmarkCategoryDataProvider : UserCategoryDataProvider
	{
        public static readonly string UserBookmarkCategoryDataProviderName = "UserBookmarkCategoryDataProvider";

        private static UserBookmarkCategoryDataProvider _defaultInstance = null;

		static UserBookmarkCategoryDataProvider()
		{
            CreateDefaultCommonProvider();
		}

        /// <summary>
        /// 默认实例
        /// </summary>
        public static UserBookmarkCategoryDataProvider Instance()
        {
            return _defaultInstance;
        }

        /// <summary>
        /// 创建默认的书签个人分类
        /// </summary>
        private static void CreateDefaultCommonProvider()
        {
            PRIBENIXConfig pribenixConfig = PRIBENIXConfig.Instance();
            Provider provider = pribenixConfig.Providers[UserBookmarkCategoryDataProviderName];

            _defaultInstance = DataProviders.CreateInstance(provider) as UserBookmarkCategoryDataProvider;
        }
	}
}
