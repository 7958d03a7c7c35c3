namespace DalroNia.Caching
{
    /// <summary>
    /// CacheRepository 的缓存期限类型
    /// </summary>
    public enum CachingExpirationTypes
    {
        /// <summary>
        /// 立即过期（约1秒）
        /// </summary>
        Immediate,

        /// <summary>
        /// 短期（约1分钟）
        /// </summary>
        Short,

        /// <summary>
        /// 不太短（约3分钟）
        /// </summary>
        NotSoShort,

        /// <summary>
        /// 一般（约5分钟）
        /// </summary>
        Normal,

        /// <summary>
        /// 用户对象（约10分钟）
        /// </summary>
        UserObject,

        /// <summary>
        /// 相对稳定（约30分钟）
        /// </summary>
        RelativelyStable,

        /// <summary>
        /// 一小时内
        /// </summary>
        Within1Hour,

        /// <summary>
        /// 直到对象更新（数据变化时由代码移除或替换）
        /// </summary>
        UntilObjectUpdate,

        /// <summary>
        /// 直到拥有者变化
        /// </summary>
        UntilOwnerIsChanged,

        /// <summary>
        /// 直到变化
        /// </summary>
        UntilChanged,

        /// <summary>
        /// 直到数据库通知
        /// </summary>
        UntilDataBaseNodification,

        /// <summary>
        /// 直到服务器重启
        /// </summary>
        UntilServerRestarts
    }
}
