/*
 * Describes how one point item changes each of the four point categories. The Has flags tell
 * PopulateUserPointRecords which categories produce records, and GetMultilingualItemName finds a
 * display name through ResourceManager.
 */
using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 积分项规则：某项操作在各类积分上的增减
    /// </summary>
    [Serializable]
    public class UserPointItemRole
    {
        /// <summary>
        /// 积分项标识（UserPointItemKeys）
        /// </summary>
        public string ItemKey { get; set; }

        /// <summary>
        /// 积分项名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 基础积分
        /// </summary>
        public int BasicPoints { get; set; }

        /// <summary>
        /// 贡献积分
        /// </summary>
        public int ReportPoints { get; set; }

        /// <summary>
        /// 信用积分
        /// </summary>
        public int CreditPoints { get; set; }

        /// <summary>
        /// 交易积分
        /// </summary>
        public int TradePoints { get; set; }

        public bool HasBasicPoints
        {
            // Any non-zero amount counts, so negative deductions also produce records.
            get { return BasicPoints != 0; }
        }

        public bool HasReportPoints
        {
            get { return ReportPoints != 0; }
        }

        public bool HasCreditPoints
        {
            get { return CreditPoints != 0; }
        }

        public bool HasTradePoints
        {
            get { return TradePoints != 0; }
        }

        /// <summary>
        /// 积分项在指定语言下的名称（资源 UserPointItem_{ItemKey}，没有时为 ItemName）
        /// </summary>
        public string GetMultilingualItemName(string language)
        {
            string name = "UserPointItem_" + ItemKey;
            string value = ResourceManager.GetString(name, language);
            // A result equal to the resource key is treated as not found; for ItemKey "Login" the
            // key is "UserPointItem_Login", and getting that same string back falls back to
            // ItemName.
            return value == name ? ItemName : value;
        }
    }
}
