/*
 * Turns point rules into point records. Rules are loaded once from ServiceDataProvider into a
 * static dictionary keyed by item key. PopulateUserPointRecords expands one rule into a record for
 * each category for a user, and CreateUserPointRecords hands a non-empty batch back to the
 * provider to store.
 */
using System.Collections.Generic;

namespace DalroNia.Common
{
    /// <summary>
    /// 用户积分
    /// </summary>
    public static class Points
    {
        private static Dictionary<string, UserPointItemRole> roles = null;

        /// <summary>
        /// 获取积分项规则，不存在时返回null
        /// </summary>
        public static UserPointItemRole GetUserPointItemRole(string itemKey)
        {
            if (roles == null)
            {
                // The dictionary is filled locally before it is stored in the field, so lookups
                // never see a partial table; a repeated key keeps the last rule.
                Dictionary<string, UserPointItemRole> loaded = new Dictionary<string, UserPointItemRole>();
                foreach (UserPointItemRole role in ServiceDataProvider.Instance().GetUserPointItemRoles())
                    loaded[role.ItemKey] = role;
                roles = loaded;
            }
            UserPointItemRole result;
            return roles.TryGetValue(itemKey, out result) ? result : null;
        }

        /// <summary>
        /// 按积分项规则为用户生成各类积分的记录
        /// </summary>
        public static List<UserPointRecord> PopulateUserPointRecords(UserPointItemRole role, int userID, string pointItemName, string description)
        {
            List<UserPointRecord> records = new List<UserPointRecord>();
            if (role == null)
                return records;
            // Adds one record for each category with a non-zero amount, in the order Basic,
            // Report, Credit, Trade; a rule with BasicPoints 5 and CreditPoints -2 gives two
            // records, and a rule with all zeros gives none.
            if (role.HasBasicPoints)
                records.Add(new UserPointRecord { UserID = userID, PointItemName = pointItemName, PointCategory = UserPointCategory.Basic, Points = role.BasicPoints, Description = description });
            if (role.HasReportPoints)
                records.Add(new UserPointRecord { UserID = userID, PointItemName = pointItemName, PointCategory = UserPointCategory.Report, Points = role.ReportPoints, Description = description });
            if (role.HasCreditPoints)
                records.Add(new UserPointRecord { UserID = userID, PointItemName = pointItemName, PointCategory = UserPointCategory.Credit, Points = role.CreditPoints, Description = description });
            if (role.HasTradePoints)
                records.Add(new UserPointRecord { UserID = userID, PointItemName = pointItemName, PointCategory = UserPointCategory.Trade, Points = role.TradePoints, Description = description });
            return records;
        }

        /// <summary>
        /// 保存积分记录并累加到用户的积分
        /// </summary>
        public static void CreateUserPointRecords(List<UserPointRecord> records)
        {
            // Null or empty input returns without calling the provider.
            if (records == null || records.Count == 0)
                return;
            ServiceDataProvider.Instance().CreateUserPointRecords(records);
        }
    }
}
