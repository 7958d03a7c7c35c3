/*
 * Supplies a single news tag manager that plugs the news tag data provider and the "NewsTag" cache
 * key prefix into ApplicationTagManager.
 */
using DalroNia.Common;
using DalroNia.Application;

namespace DalroNia.News
{
	/// <summary>
    /// 新闻标签管理器
    /// </summary>
    public class NewsTagManager : ApplicationTagManager
    {
        private static NewsTagManager _instance = null;

        /// <summary>
        /// Created on the first call and reused on every later call.
        /// </summary>
        public static NewsTagManager Instance()
        {
            if (_instance == null)
            _instance = new NewsTagManager();

            return _instance;
        }

        private NewsTagManager() { }

        public override ApplicationTagDataProvider DataProvider
        {
            get { return NewsTagDataProvider.Instance(); }
        }

        public override string CacheKeyPrefix
        {
            get { return "NewsTag"; }
        }

    }
}
