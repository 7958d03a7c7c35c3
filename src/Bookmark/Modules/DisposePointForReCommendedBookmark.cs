/*
 * Awards points to an author when one of their bookmarks is recommended. The handler is attached
 * only if points are enabled in site settings when Init runs. On creation of a recommended item
 * from the bookmark application, it looks up the point rule for the recommended-bookmark key. Each
 * kind of points the rule grants becomes its own record for the item's author, and all records are
 * stored in one call.
 */
using System.Collections.Generic;
using System.Xml;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Bookmark.Modules
{
    public class DisposePointForReCommendedBookmark:IGlobalModule
    {
        public void Init(GlobalEventManager gem, XmlNode node)
        {
            // The setting is read once here. When points are off, the handler is never attached,
            // and turning points on later has no effect until Init runs again.
            if (SiteSettingsManager.GetSiteSettings().EnablePoints) {
                gem.RecommendedItemChange += this.gem_RecommendedItemChange;
            }
        }

        void gem_RecommendedItemChange(RecommendedItem commendedItem, GlobalEventArgs e)
        {
            // The global event fires for recommendations from every application, so both the
            // application ID and the Create state must match. Updates and removals award nothing.
            if (e.ApplicationID == ApplicationIDs.Instance().Bookmark() && e.State == ObjectState.Create) {
                List<UserPointRecord> recordList = new List<UserPointRecord>();

                string pointRecordDescription = string.Empty;
                string pointItemKey = string.Empty;
                UserPointItemRole pointItemRole = null;

                pointRecordDescription = string.Format("网摘 {0} 被管理员推荐", commendedItem.ItemName);
                pointItemKey = UserPointItemKeys.Instance().RecommendedBookmark();
                // This can be null when no rule exists for the key; PopulateUserPointRecords then
                // adds nothing.
                pointItemRole = Points.GetUserPointItemRole(pointItemKey);

                //填充积分记录
                this.PopulateUserPointRecords(recordList, pointItemRole, commendedItem.AuthorUserID, pointRecordDescription);

                // Called even when the list is empty, for example when the rule grants no points.
                Points.CreateUserPointRecords(recordList);
            }
        }

        /// <summary>
        /// Appends up to four records, one for each category whose Has flag is set, each with the
        /// role's points for that category. For example, a role granting only basic points of 5 and
        /// credit points of 2 yields a NormalPoint record of 5 and a CreditPoint record of 2. Both
        /// records share the same description and item name.
        /// </summary>
        private void PopulateUserPointRecords(List<UserPointRecord> records, UserPointItemRole role, int userID, string userPointRecordDescription)
        {
            UserPointRecord normalRecord;
            if (role != null) {
                if (role.HasBasicPoints) {
                    normalRecord = new UserPointRecord();
                    normalRecord.Description = userPointRecordDescription;
                    normalRecord.PointCategory = UserPointCategory.NormalPoint;
                    normalRecord.PointItemName = role.ItemName;
                    normalRecord.Points = role.BasicPoints;
                    normalRecord.UserID = userID;
                    records.Add(normalRecord);
                }

                if (role.HasReportPoints) {
                    normalRecord = new UserPointRecord();
                    normalRecord.Description = userPointRecordDescription;
                    normalRecord.PointCategory = UserPointCategory.ReportPoint;
                    normalRecord.PointItemName = role.ItemName;
                    normalRecord.Points = role.ReportPoints;
                    normalRecord.UserID = userID;
                    records.Add(normalRecord);
                }

                if (role.HasCreditPoints) {
                    normalRecord = new UserPointRecord();
                    normalRecord.Description = userPointRecordDescription;
                    normalRecord.PointCategory = UserPointCategory.CreditPoint;
                    normalRecord.PointItemName = role.ItemName;
                    normalRecord.Points = role.CreditPoints;
                    normalRecord.UserID = userID;
                    records.Add(normalRecord);
                }

                if (role.HasTradePoints) {
                    normalRecord = new UserPointRecord();
                    normalRecord.Description = userPointRecordDescription;
                    normalRecord.PointCategory = UserPointCategory.TradePoint;
                    normalRecord.PointItemName = role.ItemName;
                    normalRecord.Points = role.TradePoints;
                    normalRecord.UserID = userID;
                    records.Add(normalRecord);
                }
            }
        }
    }
}
