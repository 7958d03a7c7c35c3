/*
 * Point categories in which several names share each of the four values, so parsing any alias
 * gives the same category; turning a value back into a name is not tied to the first name listed.
 */
namespace DalroNia.Common
{
    /// <summary>
    /// 积分类别（名称不同而含义相同者取同一值）
    /// </summary>
    public enum UserPointCategory
    {
        /// <summary>
        /// 基础积分
        /// </summary>
        Basic = 1,
        /// <summary>
        /// Aliases compare equal to their main name; for example, UserPointCategory.NormalPoint ==
        /// UserPointCategory.Basic is true.
        /// </summary>
        BasicPoints = 1,
        NormalPoint = 1,
        ReCommendedGalleryThread = 1,

        /// <summary>
        /// 贡献积分
        /// </summary>
        Report = 2,
        ReportPoints = 2,
        ReportPoint = 2,
        ReCommendedGalleryThreadReport = 2,

        /// <summary>
        /// 信用积分
        /// </summary>
        Credit = 3,
        CreditPoints = 3,
        CreditPoint = 3,
        Credits = 3,
        ReCommendedGalleryThreadCredit = 3,

        /// <summary>
        /// 交易积分
        /// </summary>
        Trade = 4,
        TradePoints = 4,
        TradePoint = 4,
        Topen = 4,
        ReCommendedGalleryThreadTrade = 4
    }
}
