namespace DalroNia.Common
{
    /// <summary>
    /// 性别（名称不同而含义相同者取同一值）
    /// </summary>
    public enum Genders
    {
        /// <summary>
        /// 未设置
        /// </summary>
        NotSet = 0,
        /// <summary>
        /// 0 is the default, so a gender that was never set reads as NotSet.
        /// </summary>
        None = 0,
        Unknow = 0,

        /// <summary>
        /// 男
        /// </summary>
        Male = 1,

        /// <summary>
        /// 女
        /// </summary>
        Female = 2
    }
}
