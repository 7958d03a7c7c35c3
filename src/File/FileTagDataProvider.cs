/*
 * Keeps one shared tag data provider for the file application on top of UserTagDataProvider. The
 * static constructor reads the entry named FileTagDataProviderName from PRIBENIXConfig, builds it
 * through DataProviders.CreateInstance and stores it, and Instance() returns that object.
 */
using DalroNia.Configuration;
using DalroNia.Common;
using DalroNia.Application;

namespace DalroNia.File
{
    /// <summary>
    /// 文件应用程序标签提供程序抽象类，用于提供文件应用程序实现的标签CURD操作接口。
    /// </summary>
    public abstract class FileTagDataProvider :UserTagDataProvider
    {
        /// <summary>
        /// 文件应用程序提供程序名称。
        /// </summary>
        public static readonly string FileTagDataProviderName;

        private static FileTagDataProvider _defaultInstance = null;

        /// <summary>
        /// 静态只读实例化初始化。
        /// </summary>
        static FileTagDataProvider()
        {
            FileTagDataProviderName = "FileTagDataProvider";

            CreateDefaultCommonProvider();
        }

        /// <summary>
        /// 实例化文件应用程序标签。
        /// </summary>
        /// <returns></returns>
        public static FileTagDataProvider Instance()
        {
            return _defaultInstance;
        }

        private static void CreateDefaultCommonProvider()
        {
            PRIBENIXConfig config = PRIBENIXConfig.Instance();
            Provider provider = config.Providers[FileTagDataProviderName];
            // If the configured type does not derive from FileTagDataProvider, the as cast gives
            // null, and Instance() then returns null too.
            _defaultInstance = DataProviders.CreateInstance(provider) as FileTagDataProvider;
        }

        protected FileTagDataProvider()
            : base()
        {
        }


    }
}
