/*
 * Returns cache manager names through one shared instance. Each method returns a fixed literal
 * equal to its own name: "Configuration" and "ApplicationService". Code that looks up a cache
 * manager by name therefore gets the same text from every caller.
 */
namespace DalroNia.Configuration
{
    /// <summary>
    /// 缓存管理器名称（各应用通过扩展方法添加自己的名称）
    /// </summary>
    public class CacheManagerNames
    {
        private static readonly CacheManagerNames _instance = new CacheManagerNames();

        private CacheManagerNames()
        {
        }

        public static CacheManagerNames Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 配置
        /// </summary>
        public string Configuration()
        {
            return "Configuration";
        }

        /// <summary>
        /// 应用支持服务
        /// </summary>
        public string ApplicationService()
        {
            return "ApplicationService";
        }
    }
}
