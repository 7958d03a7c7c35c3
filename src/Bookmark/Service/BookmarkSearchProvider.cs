/*
 * Defines full-text bookmark search as a single abstract Search method over a
 * BookmarkFullTextQuery and holds the configured implementation. The static constructor builds
 * that implementation from the BookmarkSearchProvider entry in PRIBENIXConfig before the class is
 * first used, and Instance() returns it.
 */
using System.Configuration.Provider;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Bookmark
{
	/// <summary>
	/// 全文搜索数据操作类，此类为抽象类
	/// </summary>
    public abstract class BookmarkSearchProvider
    {
        public static readonly string BookmarkSearchProviderName = "BookmarkSearchProvider";

        private static BookmarkSearchProvider _defaultInstance = null;

        static BookmarkSearchProvider()
        {
            CreateDefaultBookmarkSearchProvider();
        }

        /// <summary>
        /// 默认实例
        /// </summary>
        public static BookmarkSearchProvider Instance()
        {
            return _defaultInstance;
        }

        /// <summary>
        /// This method is public, so calling it again rebuilds the instance from the current
        /// configuration and replaces the one Instance() returns. If the created object is not a
        /// BookmarkSearchProvider, the instance becomes null.
        /// </summary>
        public static void CreateDefaultBookmarkSearchProvider()
        {
            PRIBENIXConfig pribenixConfig = PRIBENIXConfig.Instance();
            Configuration.Provider provider = pribenixConfig.Providers[BookmarkSearchProviderName];

            _defaultInstance = DataProviders.CreateInstance(provider) as BookmarkSearchProvider;
        }

        /// <summary>
        /// 全文搜索方法
        /// </summary>
        /// <param name="query">全文搜索Query实体</param>
        /// <returns>Bookmark的搜索结果集</returns>
        public abstract SearchResultDataSet<Bookmark> Search(BookmarkFullTextQuery query);
    }
}
