namespace DalroNia.Caching
{
    /// <summary>
    /// CacheRepository 的缓存过期类型（按数据变化的频率划分）
    /// </summary>
    public enum CachingExpirationTypes
    {
        /// <summary>
        /// 直到服务器重启
        /// </summary>
        UntilServerRestarts,

        /// <summary>
        /// 直到数据库中的对象变化
        /// </summary>
        UntilDataBaseNodification,

        /// <summary>
        /// 直到对象更新
        /// </summary>
        UntilObjectUpdate,

        /// <summary>
        /// 直到所有者变化
        /// </summary>
        UntilOwnerIsChanged,

        /// <summary>
        /// 相对稳定的数据
        /// </summary>
        RelativelyStable
    }
}
