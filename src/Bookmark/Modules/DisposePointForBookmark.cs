/*
 * Adds or removes user points for bookmark activity: posting or deleting a bookmark, commenting on
 * one or deleting that comment, and backing one with a vote. Init attaches the three handlers only
 * when site settings enable points. Each handler looks up the point rule for its action by key and
 * builds a description. It then has PopulateUserPointRecords fill a list with one record per point
 * category the rule defines, and saves that list only when a rule was found.
 */
using System.Collections.Generic;
using System.Xml;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.Bookmark.Modules
{
    public class DisposePointForBookmark : IBookmarkModule
    {
        #region IBookmarkModule成员

        public void Init(BookmarkEventManager em, XmlNode node)
        {
            // The points setting is read only here, at registration, so changing it afterwards
            // does not attach or detach these handlers.
            if (SiteSettingsManager.GetSiteSettings().EnablePoints)
            {
                em.AfterUserBookmarkChange += new UserBookmarkEventHandler(em_AfterUserBookmarkChange);
                em.AfterBookmarkCommentChange += new BookmarkCommentEventHandler(em_AfterBookmarkCommentChange);
                em.VoteBookmark += new BookmarkVoteEventHandler(em_VoteBookmark);

            }
        }

        #endregion

        /// <summary>
        /// 发布网摘
        /// </summary>
        private void em_AfterUserBookmarkChange(UserBookmark userBookmark, GlobalEventArgs e)
        {
            // Update and any other state fall through, so editing a bookmark never changes points.
            if (e.State == ObjectState.Create || e.State == ObjectState.Delete)
            {
                List<UserPointRecord> records = new List<UserPointRecord>();
                UserPointItemRole role = null;
                string userPointRecordDescription = string.Empty;
                if (e.State == ObjectState.Create)
                {
                    role = Points.GetUserPointItemRole(UserPointItemKeys.Instance().CreateUserBookmark());
                    // The title is cut with StringUtils.Trim to a length of 24 so the record
                    // description stays short.
                    userPointRecordDescription = "发布网摘：" + StringUtils.Trim(userBookmark.Title, 24);
                }
                else if (e.State == ObjectState.Delete)
                {
                    role = Points.GetUserPointItemRole(UserPointItemKeys.Instance().DeleteUserBookmark());
                    userPointRecordDescription = "删除网摘：" + StringUtils.Trim(userBookmark.Title, 24);
                }

                // If no rule exists for the key, role is null and this call leaves records empty.
                this.PopulateUserPointRecords(records, role,
                       userBookmark.UserID, userPointRecordDescription);
                // Saving is skipped when there is no rule, even though the list would be empty
                // anyway.
                if (role != null)
                {
                    Points.CreateUserPointRecords(records);
                }
            }
        }

        /// <summary>
        /// 评论网摘
        /// </summary>
        private void em_AfterBookmarkCommentChange(BookmarkComment bookmarkComment, GlobalEventArgs e)
        {
            // As for bookmarks, only creating and deleting a comment affect points; edits are
            // ignored.
            if (e.State == ObjectState.Create || e.State == ObjectState.Delete)
            {
                List<UserPointRecord> records = new List<UserPointRecord>();
                UserPointItemRole role = null;
                string userPointRecordDescription = string.Empty;
                if (e.State == ObjectState.Create)
                {
                    role = Points.GetUserPointItemRole(UserPointItemKeys.Instance().CreateBookmarkComment());
                    // HtmlUtils.TrimHtml is used with a length of 100, rather than a plain trim,
                    // because the comment text may contain markup.
                    userPointRecordDescription = "发布评论网摘：" + HtmlUtils.TrimHtml(bookmarkComment.Comment, 100);
                }
                else if (e.State == ObjectState.Delete)
                {
                    role = Points.GetUserPointItemRole(UserPointItemKeys.Instance().DeleteBookmarkComment());
                    userPointRecordDescription = "删除网摘评论：" + HtmlUtils.TrimHtml(bookmarkComment.Comment, 100);
                }

                this.PopulateUserPointRecords(records, role,
                       bookmarkComment.UserID, userPointRecordDescription);
                if (role != null)
                {
                    Points.CreateUserPointRecords(records);
                }
            }
        }

        /// <summary>
        /// 支持网摘
        /// </summary>
        private void em_VoteBookmark(BookmarkVote bookmarkVote, GlobalEventArgs e)
        {
            // Only votes that back the bookmark earn points; any other vote produces no records.
            if (bookmarkVote.IsBacker)
            {
                // The bookmark is loaded only to get its title for the description; if it is not
                // found, no points are recorded.
                Bookmark bookmark = Bookmarks.GetBookmark(bookmarkVote.BookmarkID, false);
                if (bookmark != null)
                {
                    List<UserPointRecord> records = new List<UserPointRecord>();
                    UserPointItemRole role = null;
                    string userPointRecordDescription = string.Empty;
                    role = Points.GetUserPointItemRole(UserPointItemKeys.Instance().VoteBookmark());
                    // Unlike the other handlers, this description uses the full title without
                    // trimming.
                    userPointRecordDescription = "支持网摘：" + bookmark.Title;
                    this.PopulateUserPointRecords(records, role,
                           bookmarkVote.UserID, userPointRecordDescription);
                    if (role != null)
                    {
                        Points.CreateUserPointRecords(records);
                    }
                }
            }
        }

        /// <summary>
        /// Appends up to four records to records, one for each point category the rule has enabled.
        /// All of them share the same description, item name and user. For example, a rule with
        /// only basic and credit points adds two records: Basic with role.BasicPoints and Credits
        /// with role.CreditPoints. A null role leaves the list unchanged.
        /// </summary>
        private void PopulateUserPointRecords(List<UserPointRecord> records, UserPointItemRole role,
            int userID, string userPointRecordDescription)
        {
            UserPointRecord record;

            if (role != null)
            {
                if (role.HasBasicPoints)
                {
                    record = new UserPointRecord();
                    record.Description = userPointRecordDescription;
                    record.PointCategory = UserPointCategory.Basic;
                    record.PointItemName = role.ItemName;
                    record.Points = role.BasicPoints;
                    record.UserID = userID;
                    records.Add(record);
                }
                if (role.HasReportPoints)
                {
                    record = new UserPointRecord();
                    record.Description = userPointRecordDescription;
                    record.PointCategory = UserPointCategory.Report;
                    record.PointItemName = role.ItemName;
                    record.Points = role.ReportPoints;
                    record.UserID = userID;
                    records.Add(record);
                }
                if (role.HasCreditPoints)
                {
                    record = new UserPointRecord();
                    record.Description = userPointRecordDescription;
                    record.PointCategory = UserPointCategory.Credits;
                    record.PointItemName = role.ItemName;
                    record.Points = role.CreditPoints;
                    record.UserID = userID;
                    records.Add(record);
                }
                if (role.HasTradePoints)
                {
                    record = new UserPointRecord();
                    record.Description = userPointRecordDescription;
                    // Trade points are filed under the UserPointCategory.Topen category.
                    record.PointCategory = UserPointCategory.Topen;
                    record.PointItemName = role.ItemName;
                    record.Points = role.TradePoints;
                    record.UserID = userID;
                    records.Add(record);
                }
            }
        }
    }
}
