/*
 * Specializes the club recommendation manager for the file application. It plugs in the provider
 * from FileClubCommendDataProvider.Instance(), its own cache key prefix and the file application
 * ID, and exposes itself as a lazily created singleton.
 */
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Club;


namespace DalroNia.File
{
    /// <summary>
    /// 文件俱乐部推荐管理器
    /// </summary>
    public class FileClubCommendManager : ClubApplicationCommendManager
    {

        /// <summary>
        /// 获取一个文件俱乐部推荐管理器的实例。
        /// </summary>
        /// <returns></returns>
        public static FileClubCommendManager Instance()
        {
            // The first call creates the object and later calls return that same one; because the
            // constructor is private, Instance() is the only way to obtain it.
            if (_instance == null)
                _instance = new FileClubCommendManager();

            return _instance;
        }

        private static FileClubCommendManager _instance = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        private FileClubCommendManager()
            : base()
        {
        }


        /// <summary>
        /// 数据访问层。
        /// </summary>
        public override ClubCommendDataProvider DataProvider
        {
            get
            {
                return FileClubCommendDataProvider.Instance();
            }
        }

      

        /// <summary>
        /// 缓存前缀。
        /// </summary>
        public override string CacheKeyPrefix
        {
            get { return "FileClubCommend"; }

        }

        public override int ApplicationID
        {
            get
            {
                return ApplicationIDs.Instance().File();
            }
        }
    }
}
