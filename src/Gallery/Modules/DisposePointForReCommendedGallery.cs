/*
 * Awards points to a photo's author when an administrator recommends it. Init subscribes to
 * RecommendedItemChange only if points are enabled in site settings at that moment. The handler
 * filters for newly created gallery recommendations and looks up the point rule for the
 * recommended-gallery key. It then turns each kind of points that rule grants into a separate
 * UserPointRecord for the author and saves them together.
 */
using System.Xml;
using DalroNia.Common;
using DalroNia.Configuration;
using System.Collections.Generic;
using DalroNia.Gallery;
namespace DalroNia.Gallery.Modules
{
    public class DisposePointForReCommendedGallery : IGlobalModule
    {
        #region IGlobalModule 成员

        public void Init(GlobalEventManager gem, XmlNode node)
        {
            // The setting is read once here, so changing it afterwards does not add or remove the
            // subscription.
            if (SiteSettingsManager.GetSiteSettings().EnablePoints)
            {
                gem.RecommendedItemChange += new RecommendedItemEventHandler(gem_RecommendedItemChange);
            }

        }
        void gem_RecommendedItemChange(DalroNia.Common.RecommendedItem commendedItem, GlobalEventArgs e)
        {
            // Recommendations from other applications, and states other than Create, are ignored.
            if (e.ApplicationID == ApplicationIDsExtensions.Gallery(ApplicationIDs.Instance()) && e.State == DalroNia.Common.ObjectState.Create)
            {
                List<UserPointRecord> pointRecords = new List<UserPointRecord>();
                string userPointRecordDescription = string.Empty;
                string itemKey = string.Empty;
                UserPointItemRole role = null;
                // 图片被管理员设为推荐
                userPointRecordDescription = string.Format("图片 {0} 被管理员推荐", commendedItem.ItemName);
                itemKey = UserPointItemKeysExtensions.RecommendedGalleryThread(UserPointItemKeys.Instance());
                role = Points.GetUserPointItemRole(itemKey);
                //  设置积分交易记录
                this.PopulateUserPointRecords(pointRecords, role, commendedItem.AuthorUserID, userPointRecordDescription);
                //  根据积分交易记录，更新用户积分情况。
                if (role != null)
                    Points.CreateUserPointRecords(pointRecords);
            }
        }
        /// <summary>
        /// Appends one record for each flag set on the rule, in the order basic, report, credit,
        /// trade, each with its own category and point amount, so a rule with only HasBasicPoints
        /// and HasCreditPoints yields two records. A null rule adds nothing.
        /// </summary>
        private void PopulateUserPointRecords(List<UserPointRecord> records, UserPointItemRole role, int userID, string userPointRecordDescription)
        {
            if (role != null)
            {
                if (role.HasBasicPoints)
                {
                    UserPointRecord r = new UserPointRecord();
                    r.Description = userPointRecordDescription;
                    r.PointCategory = UserPointCategory.ReCommendedGalleryThread;
                    r.PointItemName = role.ItemName;
                    r.Points = role.BasicPoints;
                    r.UserID = userID;
                    records.Add(r);
                }
                if (role.HasReportPoints)
                {
                    UserPointRecord r = new UserPointRecord();
                    r.Description = userPointRecordDescription;
                    r.PointCategory = UserPointCategory.ReCommendedGalleryThreadReport;
                    r.PointItemName = role.ItemName;
                    r.Points = role.ReportPoints;
                    r.UserID = userID;
                    records.Add(r);
                }
                if (role.HasCreditPoints)
                {
                    UserPointRecord r = new UserPointRecord();
                    r.Description = userPointRecordDescription;
                    r.PointCategory = UserPointCategory.ReCommendedGalleryThreadCredit;
                    r.PointItemName = role.ItemName;
                    r.Points = role.CreditPoints;
                    r.UserID = userID;
                    records.Add(r);
                }
                if (role.HasTradePoints)
                {
                    UserPointRecord r = new UserPointRecord();
                    r.Description = userPointRecordDescription;
                    r.PointCategory = UserPointCategory.ReCommendedGalleryThreadTrade;
                    r.PointItemName = role.ItemName;
                    r.Points = role.TradePoints;
                    r.UserID = userID;
                    records.Add(r);
                }

            }
        }
        #endregion

    }
}
