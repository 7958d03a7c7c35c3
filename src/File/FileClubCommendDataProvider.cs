/*
 * Supplies the shared data provider for club recommendations of file threads. On first use of the
 * type, the static constructor reads the provider entry named FileClubCommendDataProviderName from
 * PRIBENIXConfig, creates it through DataProviders.CreateInstance and keeps it. Instance() returns
 * that same object on every call.
 */
using DalroNia.Configuration;
using DalroNia.Common;
using DalroNia.Club;
namespace DalroNia.File
{
    /// <summary>
    /// 俱乐部推荐文件数据访问提供程序
    /// </summary>
    public abstract class FileClubCommendDataProvider : ClubCommendDataProvider
    {
        /// <summary>
        /// 提供程序名称
        /// </summary>
        public static readonly string FileClubCommendDataProviderName;
        private static SqlFileClubCommendDataProvider _defaultInstance = null;

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static FileClubCommendDataProvider()
        {
            FileClubCommendDataProviderName = "FileClubCommendDataProvider";

            CreateDefaultCommonProvider();
        }

        /// <summary>
        /// 获取文件数据访问提供程序的实例
        /// </summary>
        /// <returns></returns>
        public static FileClubCommendDataProvider Instance()
        {
            return _defaultInstance;
        }

        /// <summary>
        /// 创建默认的文件数据访问提供程序实例
        /// </summary>
        private static void CreateDefaultCommonProvider()
        {
            PRIBENIXConfig config = PRIBENIXConfig.Instance();
            Provider provider = config.Providers[FileClubCommendDataProviderName];
            // The cast targets SqlFileClubCommendDataProvider rather than this base type, so a
            // configured type that is neither that class nor one of its subclasses leaves the
            // instance null.
            _defaultInstance = DataProviders.CreateInstance(provider) as SqlFileClubCommendDataProvider;

        }



        protected FileClubCommendDataProvider()
            : base()
        {
        }


    }
}
