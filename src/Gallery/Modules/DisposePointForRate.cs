/*
 * Awards user points when someone rates an item in the gallery application. Init hooks the rate
 * event. The handler filters by application ID and looks up the point rule for rating a gallery
 * item. It builds up to four point records, one per point category the rule enables, all for the
 * rating user and sharing one description. The records are saved in one batch call, and no save is
 * made when no rule is found.
 */
using System.Collections.Generic;
using DalroNia.Common;
using System.Xml;
using DalroNia.Configuration;
using DalroNia.Application;

namespace DalroNia.Gallery.Modules
{
    /// <summary>
    /// 评分缴纳积分
    /// </summary>
    public class DisposePointForRate : IApplicationSupportModule
    {
        public void Init(ApplicationSupportEventManager em, XmlNode node)
        {
            em.Rate += this.em_Rate;
        }

        private void em_Rate(Rating rating, GlobalEventArgs e)
        {
            // The rate event carries an application ID, and ratings from any other application are
            // skipped.
            if (e.ApplicationID == ApplicationIDs.Instance().Gallery() )
            {
                List<UserPointRecord> records = new List<UserPointRecord>();

                UserPointItemRole role = null;

                string description = string.Empty;

                role = Points.GetUserPointItemRole(UserPointItemKeys.Instance().RateGalleryThread());
                description = "对图片进行星级评价";

                PopulateUserPointRecords(records, role, rating.UserID, description);

                // A null role leaves the list empty, so skipping the save loses nothing. A role
                // that enables no category still passes an empty list on.
                if (role != null) { Points.CreateUserPointRecords(records); }
            }
        }

        /// <summary>
        /// Appends records in the order Basic, Report, Credit, Trade, one for each category the
        /// role enables. For example, a role with basic and credit points adds two records: the
        /// first with BasicPoints, the second with CreditPoints, both under role.ItemName and the
        /// same user ID.
        /// </summary>
        private void PopulateUserPointRecords(List<UserPointRecord> records, UserPointItemRole role, int userID, string userPointRecordDescription)
        {
            // A missing role adds nothing instead of failing.
            if (role != null)
            {
                if (role.HasBasicPoints)
                {
                    UserPointRecord record = new UserPointRecord();

                    record.Description = userPointRecordDescription;
                    record.PointCategory = UserPointCategory.Basic;

                    record.PointItemName = role.ItemName;

                    record.Points = role.BasicPoints;
                    record.UserID = userID;

                    records.Add(record);
                }

                if (role.HasReportPoints)
                {
                    UserPointRecord record = new UserPointRecord();

                    record.Description = userPointRecordDescription;
                    record.PointCategory = UserPointCategory.Report;

                    record.PointItemName = role.ItemName;

                    record.Points = role.ReportPoints;
                    record.UserID = userID;

                    records.Add(record);
                }

                if (role.HasCreditPoints)
                {
                    UserPointRecord record = new UserPointRecord();

                    record.Description = userPointRecordDescription;
                    record.PointCategory = UserPointCategory.Credit;

                    record.PointItemName = role.ItemName;

                    record.Points = role.CreditPoints;
                    record.UserID = userID;

                    records.Add(record);
                }

                if (role.HasTradePoints)
                {
                    UserPointRecord record = new UserPointRecord();

                    record.Description = userPointRecordDescription;
                    record.PointCategory = UserPointCategory.Trade;

                    record.PointItemName = role.ItemName;

                    record.Points = role.TradePoints;
                    record.UserID = userID;

                    records.Add(record);
                }
            }
        }
    }
}
