/*
 * Abstract data provider for the user tags on blog posts. Its one shared instance is built in the
 * static constructor from the provider entry named BlogThreadTagDataProvider in PRIBENIXConfig.
 */
using DalroNia.Application;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Blog
{
    /// <summary>
    /// 日志用户标签的数据提供者
    /// </summary>
    public abstract class BlogThreadTagDataProvider : UserTagDataProvider
    {
        public static readonly string BlogThreadTagDataProviderName = "BlogThreadTagDataProvider";

        private static BlogThreadTagDataProvider _defaultInstance = null;

        static BlogThreadTagDataProvider()
        {
            Provider pd = PRIBENIXConfig.Instance().Providers[BlogThreadTagDataProviderName];
            // The as-cast yields null if the configured type isn't a BlogThreadTagDataProvider,
            // and Instance then returns that null.
            _defaultInstance = DataProviders.CreateInstance(pd) as BlogThreadTagDataProvider;
        }

        public static BlogThreadTagDataProvider Instance()
        {
            return _defaultInstance;
        }
    }
}
