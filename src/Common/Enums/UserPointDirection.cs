namespace DalroNia.Common
{
    /// <summary>
    /// 积分变化的方向（名称不同而含义相同者取同一值）
    /// </summary>
    public enum UserPointDirection
    {
        /// <summary>
        /// 增加积分
        /// </summary>
        Increase = 1,
        Increment = 1,
        Add = 1,

        /// <summary>
        /// 扣除积分
        /// </summary>
        Deduction = -1,
        /// <summary>
        /// The values are +1 and -1, so casting to int gives the sign of a point change, for
        /// example 5 * -1 = -5.
        /// </summary>
        Deduct = -1,
        Reduction = -1
    }
}
