/*
 * Gives one shared news tag data provider, created once by the static constructor from the
 * provider entry named "NewsTagDataProvider" in the PRIBENIX configuration.
 */
using DalroNia.Configuration;
using DalroNia.Common;
using DalroNia.Application;

namespace DalroNia.News
{
	/// <summary>
    /// 为新闻标签管理的数据访问服务
	/// </summary>
	public abstract class NewsTagDataProvider : ApplicationTagDataProvider
	{
		public static readonly string NewsTagDataProviderName = "NewsTagDataProvider";
		public static NewsTagDataProvider _defaultInstance = null;

		static NewsTagDataProvider()
		{
			CreateDefaultDataProvider();
		}

		public static NewsTagDataProvider Instance()
		{
			return _defaultInstance;
		}

		private static void CreateDefaultDataProvider()
		{
			PRIBENIXConfig pribenixSetting = PRIBENIXConfig.Instance();
			Provider provider = pribenixSetting.Providers[NewsTagDataProviderName];
			// The as cast leaves the instance null when the configured type is not a
			// NewsTagDataProvider, and Instance then returns null.
			_defaultInstance = DataProviders.CreateInstance(provider) as NewsTagDataProvider;
		}

        /// <summary>
        /// 受保护的构造函数，确保子类可以被实例化。
        /// </summary>
        protected NewsTagDataProvider() { }

	}
}
