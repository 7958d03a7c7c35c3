/*
 * Provides one shared file category data provider for the process. The static constructor looks up
 * the provider entry named FileCategoryDataProviderName in PRIBENIXConfig, builds it with
 * DataProviders.CreateInstance and stores it. Instance() returns that stored object, so the
 * configuration has to be readable when the type is first touched.
 */
using DalroNia.Configuration;
using DalroNia.Common;
using DalroNia.Application;

namespace DalroNia.File
{
    /// <summary>
    /// 文件存储分类提供程序。
    /// </summary>
    public abstract class FileCategoryDataProvider : UserCategoryDataProvider
    {
        /// <summary>
        /// 提供程序的名称。
        /// </summary>
        public static readonly string FileCategoryDataProviderName;

        private static FileCategoryDataProvider _defaultInstance = null;

        static FileCategoryDataProvider()
        {
            FileCategoryDataProviderName = "FileCategoryDataProvider";

            CreateDefaultCommonProvider();
        }

        /// <summary>
        /// 实例化提供程序。
        /// </summary>
        /// <returns></returns>
        public static FileCategoryDataProvider Instance()
        {
            return _defaultInstance;
        }

        private static void CreateDefaultCommonProvider()
        {
            PRIBENIXConfig config = PRIBENIXConfig.Instance();
            Provider provider = config.Providers[FileCategoryDataProviderName];
            // The as cast yields null when the configured type does not derive from this class,
            // and Instance() then returns null as well.
            _defaultInstance = DataProviders.CreateInstance(provider) as FileCategoryDataProvider;
        }

        protected FileCategoryDataProvider()
            : base()
        {
        }
    }
}
