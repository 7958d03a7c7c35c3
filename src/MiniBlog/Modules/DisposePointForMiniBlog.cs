/*
 * Turns mini-blog thread and comment creation or deletion into user point records. Init attaches
 * two handlers to the event manager. For Create and Delete states only, each handler looks up the
 * point rule for the matching item key and builds a description from the thread body. It then has
 * PopulateUserPointRecords expand that rule into per-category records, which are saved in one call
 * when a rule exists. No state is kept between events.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.MiniBlog.Modules
{
	/// <summary>
	/// 迷你博客积分处理模块
	/// </summary>
	public class DisposePointForMiniBlog : IMiniBlogModule
	{
		/// <summary>
		/// 该模块的初始化方法
		/// </summary>
		/// <param name="em"></param>
		/// <param name="node"></param>
		public void Init(MiniBlogEventManager em, XmlNode node)
		{
			// Both handlers hang off the same manager, so once Init has run, every later thread or
			// comment change reaches this module.
			em.AfterMiniBlogThreadChange += new MiniBlogThreadEventHandler(em_AfterMiniBlogThreadChange);
            em.AfterMiniBlogCommentChange += new MiniBlogCommentEventHandler(em_AfterMiniBlogCommentChange);
		}

        private void em_AfterMiniBlogThreadChange(MiniBlogThread thread, GlobalEventArgs e)
        {
                // Only creation and deletion change points; any other state falls through without
                // building or saving anything.
                if (e.State == ObjectState.Create || e.State == ObjectState.Delete)
                {
                    List<UserPointRecord> records = new List<UserPointRecord>();
                    UserPointItemRole role = null;
                    string userPointRecordDescription = string.Empty;

                    if (e.State == ObjectState.Create)
                    {
                        role = Points.GetUserPointItemRole(UserPointItemKeys.Instance().CreateMiniBlogThread());
                        userPointRecordDescription = "发布迷你博客：" + StringUtils.Trim(thread.Body, 14);
                    }
                    else
                    {
                        role = Points.GetUserPointItemRole(UserPointItemKeys.Instance().DeleteMiniBlogThread());
                        userPointRecordDescription = "删除迷你博客：" + StringUtils.Trim(thread.Body, 14);
                    }

                    // Thread points go to the thread's owner.
                    PopulateUserPointRecords(records, role, thread.OwnerUserID, userPointRecordDescription);

                    // When the role is null the list is still empty, and this check skips the save
                    // call entirely.
                    if (role != null)
                    {
                        Points.CreateUserPointRecords(records);
                    }
                }
        }

        private void em_AfterMiniBlogCommentChange(MiniBlogComment comment, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Create || e.State == ObjectState.Delete)
            {
                List<UserPointRecord> records = new List<UserPointRecord>();
                UserPointItemRole role = null;
                string userPointRecordDescription = string.Empty;

                // The parent thread is loaded only to quote its body in the description.
                MiniBlogThread thread = MiniBlogs.GetThread(comment.ThreadID);

                if (e.State == ObjectState.Create)
                {
                    role = Points.GetUserPointItemRole(UserPointItemKeys.Instance().CreateMiniBlogComment());
                    userPointRecordDescription = "评论迷你博客：" + StringUtils.Trim(thread.Body, 14);
                }
                else
                {
                    role = Points.GetUserPointItemRole(UserPointItemKeys.Instance().DeleteMiniBlogComment());
                    userPointRecordDescription = "删除迷你博客评论：" + StringUtils.Trim(thread.Body, 14);
                }

                // Comment points go to the comment's author, not to the owner of the thread being
                // commented on.
                PopulateUserPointRecords(records, role, comment.UserID, userPointRecordDescription);

                if (role != null)
                {
                    Points.CreateUserPointRecords(records);
                }
            }
        }

		#region private methods

		/// <summary>
		/// Appends zero to four records to the caller's list, one per category whose Has flag is
		/// set on the role. All of them share the description, item name and user, and each copies
		/// the role's amount for its category unchanged. For example, a role with only basic and
		/// credit points set yields two records. Whether a deletion deducts depends on the amounts
		/// held by the delete role.
		/// </summary>
		private void PopulateUserPointRecords(List<UserPointRecord> records, UserPointItemRole role, int userID, string userPointRecordDescription)
		{
			// A null role adds nothing, leaving the list empty.
			if (role != null)
			{
				UserPointRecord record;

				if (role.HasBasicPoints)
				{
					// A new record is made in each branch, so the list never holds the same object
					// twice.
					record = new UserPointRecord();
					record.Description = userPointRecordDescription;
					record.PointCategory = UserPointCategory.BasicPoints;
					record.PointItemName = role.ItemName;
					record.Points = role.BasicPoints;
					record.UserID = userID;
					records.Add(record);
				}

				if (role.HasReportPoints)
				{
					record = new UserPointRecord();
					record.Description = userPointRecordDescription;
					record.PointCategory = UserPointCategory.ReportPoints;
					record.PointItemName = role.ItemName;
					record.Points = role.ReportPoints;
					record.UserID = userID;
					records.Add(record);
				}

				if (role.HasCreditPoints)
				{
					record = new UserPointRecord();
					record.Description = userPointRecordDescription;
					record.PointCategory = UserPointCategory.CreditPoints;
					record.PointItemName = role.ItemName;
					record.Points = role.CreditPoints;
					record.UserID = userID;
					records.Add(record);
				}

				if (role.HasTradePoints)
				{
					record = new UserPointRecord();
					record.Description = userPointRecordDescription;
					record.PointCategory = UserPointCategory.TradePoints;
					record.PointItemName = role.ItemName;
					record.Points = role.TradePoints;
					record.UserID = userID;
					records.Add(record);
				}

			}
		}

		#endregion
	}
}
