namespace DalroNia.Application
{
    /// <summary>
    /// 应用标签管理器基类：各应用提供自己的数据提供者及缓存键前缀
    /// </summary>
    public abstract class ApplicationTagManager
    {
        /// <summary>
        /// 数据提供者
        /// </summary>
        public abstract ApplicationTagDataProvider DataProvider { get; }

        /// <summary>
        /// 缓存键前缀
        /// </summary>
        public abstract string CacheKeyPrefix { get; }
    }
}
