/*
 * Turns bookmark, user-bookmark, comment, vote and view-count operations into SQL Server
 * stored-procedure calls. Each public method opens its own connection from the stored connection
 * string, runs one procedure once or once per item in a list, and copies output parameters or
 * reader rows back into objects. The list queries build two dynamic T-SQL strings from the query
 * object: one selecting IDs in sort order and one counting matches. A paging procedure runs both
 * strings and returns record rows, then optional tag rows, then the total count, and the method
 * reads those result sets in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using DalroNia.Common;
using DalroNia.Application;


namespace DalroNia.Bookmark
{
    #region Sql Provider

    /// <summary>
    /// Holds no state between calls except the owner prefix and the connection string, and builds a
    /// new connection inside a using block for every operation. A connection therefore never
    /// outlives one method call.
    /// </summary>
    public sealed class SqlBookmarkDataProvider : BookmarkDataProvider
    {
        /// <summary>
        /// Prefixed to every procedure name and to the FROM table of each dynamic query. The "dbo"
        /// default is always overwritten by the constructor, even when null is passed, and a null
        /// prefix concatenates as an empty string.
        /// </summary>
        private string databaseOwner = "dbo";
        private string connectionString = null;

        /// <summary>
        /// Only stores both values. Nothing is validated or opened here, so a bad connection string
        /// surfaces on the first operation through GetSqlConnection or Open.
        /// </summary>
        public SqlBookmarkDataProvider(string databaseOwner, string connectionString)
        {
            this.connectionString = connectionString;
            this.databaseOwner = databaseOwner;
        }

        /// <summary>
        /// Sends the bookmark's URL, content, ownership and category fields to the shared
        /// create/update/delete procedure with the CREATE action. The procedure returns the new
        /// user-bookmark ID, the ID of the underlying shared bookmark, and a flag that becomes
        /// createBookmark. The two IDs are written back onto the passed object, so the caller's
        /// instance is changed in place.
        /// </summary>
        public override void CreateUserBookmark(UserBookmark userBookmark, int siteCategoryID, string comment, out bool createBookmark)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_UserBookmark_CreateUpdateDelete", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@Action", SqlDbType.Int).Value = (int)BookmarkAction.CREATE;

                // These two are output-only; the procedure fills them, and their values are read
                // once execution has finished.
                command.Parameters.Add("@UserBookmarkID", SqlDbType.Int).Direction = ParameterDirection.Output;
                command.Parameters.Add("@BookmarkID", SqlDbType.Int).Direction = ParameterDirection.Output;
                // A string longer than a parameter's declared size is cut to that size when sent,
                // so URLs beyond 512 characters and titles beyond 256 reach the procedure
                // truncated.
                command.Parameters.Add("@BookmarkUrl", SqlDbType.VarChar, 512).Value = userBookmark.BookmarkUrl;
                command.Parameters.Add("@Title", SqlDbType.NVarChar, 256).Value = userBookmark.Title;
                command.Parameters.Add("@ThumbnailUrl", SqlDbType.NVarChar, 512).Value = userBookmark.ThumbnailUrl;
                command.Parameters.Add("@Body", SqlDbType.NText).Value = userBookmark.Body;
                command.Parameters.Add("@IsPublic", SqlDbType.Bit).Value = userBookmark.IsPublic;
                command.Parameters.Add("@UserCategoryID", SqlDbType.Int).Value = userBookmark.UserCategoryID;
                command.Parameters.Add("@SiteCategoryID", SqlDbType.Int).Value = siteCategoryID;
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = userBookmark.UserID;
                command.Parameters.Add("@Author", SqlDbType.NVarChar, 256).Value = userBookmark.Author;
                command.Parameters.Add("@Rate", SqlDbType.Int).Value = userBookmark.Rate;
                command.Parameters.Add("@Comment", SqlDbType.NVarChar, 4000).Value = comment;
                command.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)userBookmark.AuditingStatus;
                command.Parameters.Add("@UserHostAddress", SqlDbType.NVarChar, 64).Value = userBookmark.UserHostAddress;
                command.Parameters.Add("@IsCreatedUpdatedDeleted", SqlDbType.Bit).Direction = ParameterDirection.Output;

                connection.Open();
                command.ExecuteNonQuery();
                connection.Close();

                // Output parameter values stay available on the command after the connection is
                // closed. If the procedure leaves either ID or the flag NULL, the value is DBNull
                // and these casts throw InvalidCastException.
                userBookmark.UserBookmarkID = (int)command.Parameters["@UserBookmarkID"].Value;
                userBookmark.BookmarkID = (int)command.Parameters["@BookmarkID"].Value;
                createBookmark = (bool)command.Parameters["@IsCreatedUpdatedDeleted"].Value;
            }
        }

        /// <summary>
        /// Uses the same procedure as create, with the UPDATE action and both IDs as inputs. URL,
        /// user ID, author, comment and host address are not sent. Only the procedure's flag is
        /// returned through updatedBookmark; the object itself is not modified.
        /// </summary>
        public override void UpdateUserBookmark(UserBookmark userBookmark, int siteCategoryID, out bool updatedBookmark)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_UserBookmark_CreateUpdateDelete", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@Action", SqlDbType.Int).Value = (int)BookmarkAction.UPDATE;

                command.Parameters.Add("@UserBookmarkID", SqlDbType.Int).Value = userBookmark.UserBookmarkID;
                command.Parameters.Add("@BookmarkID", SqlDbType.Int).Value = userBookmark.BookmarkID;
                command.Parameters.Add("@Title", SqlDbType.NVarChar, 256).Value = userBookmark.Title;
                command.Parameters.Add("@ThumbnailUrl", SqlDbType.NVarChar, 512).Value = userBookmark.ThumbnailUrl;
                command.Parameters.Add("@Body", SqlDbType.NText).Value = userBookmark.Body;
                command.Parameters.Add("@IsPublic", SqlDbType.Bit).Value = userBookmark.IsPublic;
                command.Parameters.Add("@UserCategoryID", SqlDbType.Int).Value = userBookmark.UserCategoryID;
                command.Parameters.Add("@SiteCategoryID", SqlDbType.Int).Value = siteCategoryID;
                command.Parameters.Add("@Rate", SqlDbType.Int).Value = userBookmark.Rate;
                command.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)userBookmark.AuditingStatus;
                command.Parameters.Add("@IsCreatedUpdatedDeleted", SqlDbType.Bit).Direction = ParameterDirection.Output;

                connection.Open();
                command.ExecuteNonQuery();
                connection.Close();

                updatedBookmark = (bool)command.Parameters["@IsCreatedUpdatedDeleted"].Value;
            }
        }

        /// <summary>
        /// Needs only the user-bookmark ID; the procedure's flag becomes deletedBookmark.
        /// </summary>
        public override void DeleteUserBookmark(int userBookmarkID, out bool deletedBookmark)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_UserBookmark_CreateUpdateDelete", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@Action", SqlDbType.Int).Value = (int)BookmarkAction.DELETE;

                command.Parameters.Add("@UserBookmarkID", SqlDbType.Int).Value = userBookmarkID;
                // Declared because the procedure takes it, but its returned value is never read
                // here.
                command.Parameters.Add("@BookmarkID", SqlDbType.Int).Direction = ParameterDirection.Output;
                command.Parameters.Add("@IsCreatedUpdatedDeleted", SqlDbType.Bit).Direction = ParameterDirection.Output;

                connection.Open();
                command.ExecuteNonQuery();
                connection.Close();

                deletedBookmark = (bool)command.Parameters["@IsCreatedUpdatedDeleted"].Value;
            }
        }

        /// <summary>
        /// Reuses one command and one open connection, reassigning the ID value before each
        /// execution, so N IDs cost N round trips. No transaction wraps the loop: if one execution
        /// throws, the IDs already processed stay updated and the rest are skipped. An empty list
        /// opens and closes the connection without executing anything.
        /// </summary>
        public override void UpdateUserBookmarkAuditingStatuses(List<int> userBookmarkIDs, AuditingStatuses auditingStatus)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_UserBookmark_UpdateAuditingStatus", connection);
                command.CommandType = CommandType.StoredProcedure;

                // Added without a value; the loop sets it before each execution.
                command.Parameters.Add("@UserBookmarkID", SqlDbType.Int);

                command.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)auditingStatus;


                connection.Open();
                foreach (int userBookmarkID in userBookmarkIDs)
                {
                    command.Parameters["@UserBookmarkID"].Value = userBookmarkID;
                    command.ExecuteNonQuery();
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Same per-ID loop as the user-bookmark variant, but it targets shared bookmark rows
        /// through their own procedure.
        /// </summary>
        public override void UpdateBookmarkAuditingStatuses(List<int> bookmarkIDs, AuditingStatuses auditingStatus)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_Bookmark_UpdateAuditingStatus", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@BookmarkID", SqlDbType.Int);

                command.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)auditingStatus;


                connection.Open();
                foreach (int bookmarkID in bookmarkIDs)
                {
                    command.Parameters["@BookmarkID"].Value = bookmarkID;
                    command.ExecuteNonQuery();
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Asks the procedure whether this user already has the URL, with the answer in a bit
        /// output parameter. The URL parameter uses the same 512-character limit as the create
        /// call, so both compare the same truncated text.
        /// </summary>
        public override bool UrlIsExist(string bookmarkUrl, int userID)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_UserBookmark_UrlIsExist", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@IsExist", SqlDbType.Bit).Direction = ParameterDirection.Output;
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                command.Parameters.Add("@BookmarkUrl", SqlDbType.VarChar, 512).Value = bookmarkUrl;

                connection.Open();
                command.ExecuteNonQuery();
                connection.Close();

                return (bool)command.Parameters["@IsExist"].Value;
            }

        }
        /// <summary>
        /// Updates a shared bookmark through the UPDATE action of its update/delete procedure,
        /// including the three hit counters. Body is sized NVarChar 1024 here, while the
        /// user-bookmark calls send it as NText.
        /// </summary>
        public override void UpdateBookmark(Bookmark bookmark)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_Bookmark_UpdateDelete", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@Action", SqlDbType.Int).Value = (int)BookmarkAction.UPDATE;

                command.Parameters.Add("@BookmarkID", SqlDbType.Int).Value = bookmark.BookmarkID;
                command.Parameters.Add("@Title", SqlDbType.NVarChar, 256).Value = bookmark.Title;
                command.Parameters.Add("@ThumbnailUrl", SqlDbType.NVarChar, 512).Value = bookmark.ThumbnailUrl;
                command.Parameters.Add("@Body", SqlDbType.NVarChar, 1024).Value = bookmark.Body;
                command.Parameters.Add("@SiteCategoryID", SqlDbType.Int).Value = bookmark.SiteCategoryID;
                command.Parameters.Add("@HitTimes", SqlDbType.Int).Value = bookmark.HitTimes;
                command.Parameters.Add("@DayHitTimes", SqlDbType.Int).Value = bookmark.DayHitTimes;
                command.Parameters.Add("@WeekHitTimes", SqlDbType.Int).Value = bookmark.WeekHitTimes;

                connection.Open();
                command.ExecuteNonQuery();
                connection.Close();
            }
        }
        /// <summary>
        /// Same procedure as UpdateBookmark with the DELETE action; only the ID is sent.
        /// </summary>
        public override void DeleteBookmark(int bookmarkID)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_Bookmark_UpdateDelete", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@Action", SqlDbType.Int).Value = (int)BookmarkAction.DELETE;

                command.Parameters.Add("@BookmarkID", SqlDbType.Int).Value = bookmarkID;

                connection.Open();
                command.ExecuteNonQuery();
                connection.Close();
            }
        }

        /// <summary>
        /// Creates a comment through the comment procedure's CREATE action and writes the generated
        /// CommentID back onto the passed object. Comment text over 4000 characters is truncated to
        /// the parameter size.
        /// </summary>
        public override void CreateComment(BookmarkComment comment)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_BookmarkComment_CreateUpdateDelete", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@Action", SqlDbType.Int).Value = (int)BookmarkAction.CREATE;

                command.Parameters.Add("@CommentID", SqlDbType.Int).Direction = ParameterDirection.Output;
                command.Parameters.Add("@BookmarkID", SqlDbType.Int).Value = comment.BookmarkID;
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = comment.UserID;
                command.Parameters.Add("@Author", SqlDbType.NVarChar, 256).Value = comment.Author;
                command.Parameters.Add("@Body", SqlDbType.NVarChar, 4000).Value = comment.Comment;
                // Unlike the other methods, the auditing status is assigned without an int cast.
                command.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = comment.AuditingStatus;
                command.Parameters.Add("@UserHostAddress", SqlDbType.NVarChar, 64).Value = comment.UserHostAddress;

                connection.Open();
                command.ExecuteNonQuery();
                connection.Close();

                comment.CommentID = (int)command.Parameters["@CommentID"].Value;
            }
        }

        /// <summary>
        /// The bookmark ID is sent along with the comment ID for the DELETE action; the procedure
        /// receives both.
        /// </summary>
        public override void DeleteComment(int commentID, int bookmarkID)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_BookmarkComment_CreateUpdateDelete", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@Action", SqlDbType.Int).Value = (int)BookmarkAction.DELETE;

                command.Parameters.Add("@CommentID", SqlDbType.Int).Value = commentID;
                command.Parameters.Add("@BookmarkID", SqlDbType.Int).Value = bookmarkID;

                connection.Open();
                command.ExecuteNonQuery();
                connection.Close();
            }
        }

        /// <summary>
        /// Per-ID loop over one reused command, like the other auditing-status updates, with no
        /// surrounding transaction.
        /// </summary>
        public override void UpdateBookmarkCommentAuditingStatuses(List<int> commentIDs, AuditingStatuses auditingStatus)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_BookmarkComment_UpdateAuditingStatus", connection);
                command.CommandType = CommandType.StoredProcedure;

                // Added with a lowercase name and looked up inside the loop by that exact same
                // string.
                command.Parameters.Add("@commentID", SqlDbType.Int);

                command.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)auditingStatus;


                connection.Open();
                foreach (int id in commentIDs)
                {
                    command.Parameters["@commentID"].Value = id;
                    command.ExecuteNonQuery();
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Records one vote; IsBacker is sent as a bit. Whether a repeat vote by the same user adds
        /// or replaces is decided inside the procedure.
        /// </summary>
        public override void Vote(BookmarkVote vote)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_BookmarkVote_Vote", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@BookmarkID", SqlDbType.Int).Value = vote.BookmarkID;
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = vote.UserID;
                command.Parameters.Add("@Author", SqlDbType.NVarChar, 256).Value = vote.Author;
                command.Parameters.Add("@IsBacker", SqlDbType.Bit).Value = vote.IsBacker;

                connection.Open();
                command.ExecuteNonQuery();
                connection.Close();
            }
        }

        /// <summary>
        /// Moves each listed bookmark to one site category, executing once per ID on a shared
        /// connection.
        /// </summary>
        public override void UpdateBookmarkSiteCategories(List<int> bookmarkIDs, int siteCategoryID)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_Bookmark_UpdateSiteCategory", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@BookmarkID", SqlDbType.Int);

                command.Parameters.Add("@SiteCategoryID", SqlDbType.Int).Value = siteCategoryID;
          

                connection.Open();
                foreach (int id in bookmarkIDs)
                {
                    command.Parameters["@BookmarkID"].Value = id;
                    command.ExecuteNonQuery();
                }
                connection.Close();
            }
        }

        /// <summary>
        /// Overload that moves every bookmark in one category to another with a single execution,
        /// rather than per ID.
        /// </summary>
        public override void UpdateBookmarkSiteCategories(int fromSiteCategoryID, int toSiteCategoryID)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_Bookmark_UpdateSiteCategoryByCategoryID", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@fromSiteCategoryID", SqlDbType.Int).Value = fromSiteCategoryID;
                command.Parameters.Add("@toSiteCategoryID", SqlDbType.Int).Value = toSiteCategoryID;


                connection.Open();
                command.ExecuteNonQuery();
                connection.Close();
            }
        }

        /// <summary>
        /// Reads one bookmark and, when includeTags is true, its tags from a second result set. A
        /// missing bookmark leaves the result null.
        /// </summary>
        public override Bookmark GetBookmark(int bookmarkID, bool includeTags)
        {

            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_Bookmark_Get", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@BookmarkID", SqlDbType.Int).Value = bookmarkID;
                command.Parameters.Add("@IncludeTags", SqlDbType.Bit).Value = includeTags;

                Bookmark bookmark = null;

                connection.Open();
                // With CloseConnection, closing the reader also closes the connection; the later
                // Close and the using block then have nothing left to release.
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection);

                if (reader.Read())
                    bookmark = PopulateBookmarkFromIDataReader(reader);

                // Tag rows are merged with a case-insensitive, current-culture comparison of
                // TagName, so "News" and "news" from different users appear once, keeping the
                // first row read. The check is a linear scan of the tags already held, quadratic
                // in the number of tags.
                if (includeTags && reader.NextResult())
                    while (reader.Read())
                    {

                        bool existing = false;
                        UserTag userTag = UserTagDataProvider.PopulateUserTagFromIDataReader(reader, false);

                        foreach (UserTag tag in bookmark.Tags)
                        {
                            if (tag.TagName.Equals(userTag.TagName, StringComparison.CurrentCultureIgnoreCase))
                            {
                                existing = true;
                                break;
                            }
                        }
                        if (!existing)
                            bookmark.Tags.Add(userTag);
                    }

                reader.Close();

                command.Dispose();
                connection.Close();

                return bookmark;
            }
        }

        /// <summary>
        /// Reads one user bookmark and optionally its tags. Unlike GetBookmark, no de-duplication
        /// is done: every tag row is added as it comes.
        /// </summary>
        public override UserBookmark GetUserBookmark(int userBookmarkID, bool includeTags)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_UserBookmark_Get", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@UserBookmarkID", SqlDbType.Int).Value = userBookmarkID;
                command.Parameters.Add("@IncludeTags", SqlDbType.Bit).Value = includeTags;

                UserBookmark userBookmark = null;

                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection);

                if (reader.Read())
                    userBookmark = PopulateUserBookmarkFromIDataReader(reader); ;

                // When tags are requested and a row was found, UserTags is replaced with a fresh
                // list, so tags set by the populate method are discarded before the result-set
                // rows are added.
                if (includeTags)
                {
                    if (userBookmark != null) userBookmark.UserTags = new List<UserTag>();
                    if (reader.NextResult())
                        while (reader.Read())
                        {
                            userBookmark.UserTags.Add(UserTagDataProvider.PopulateUserTagFromIDataReader(reader, false));
                        }
                }

                reader.Close();

                command.Dispose();
                connection.Close();

                return userBookmark;
            }
        }

        /// <summary>
        /// Builds a count statement and an ID-selecting statement from the query, then passes both
        /// to the paging procedure along with page settings. The reader yields bookmark rows, then
        /// tag rows if IncludeTags is set, then the total count if paging is on. The order of
        /// NextResult calls below must match the order in which the procedure emits these sets.
        /// </summary>
        public override PagingDataSet<Bookmark> GetBookmarks(BookmarkQuery query)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_Bookmarks_Get", connection);
                command.CommandType = CommandType.StoredProcedure;

                bool returnRecordCount = true;

                // Both statements begin with a read-uncommitted isolation setting, so they take no
                // shared locks and can see rows from uncommitted transactions.
                StringBuilder sqlCount = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");
                StringBuilder sqlPopulate = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");

                //判断分页的查询
                if (!query.EnablePaging)
                {
                    // Without paging, the first PageSize IDs are taken, no count is run, and
                    // TotalRecords later becomes the number of records read.
                    sqlPopulate.AppendFormat(" Top {0} ", query.PageSize);
                    returnRecordCount = false;
                }
                else
                {
                    // MaxRecords caps the ID list. Otherwise Top covers every row up to the end of
                    // the requested page: PageSize 20 and PageIndex 3 give Top 60, from which the
                    // procedure takes the last 20. PageIndex is 1-based here; 0 would give Top 0.
                    if (query.MaxRecords > 0)
                    {
                        sqlPopulate.AppendFormat(" Top {0} ", query.MaxRecords);
                    }
                    else
                    {
                        sqlPopulate.AppendFormat(" Top {0} "
                        , query.PageSize * query.PageIndex);
                    }
                }

                sqlCount.Append(" count(B.BookmarkID) ");
                sqlPopulate.Append(" B.BookmarkID ");

                // The owner prefix qualifies the main table; the tag subquery further down names
                // its tables without it.
                StringBuilder FromString = new StringBuilder(" FROM " + databaseOwner + ".pribenix_Bookmarks B ");

                // The constant true condition lets every optional filter begin with " and "
                // regardless of which filters are present.
                StringBuilder WhereString = new StringBuilder(" WHERE 1 = 1 ");

                //Where SQL
                if (query.SiteCategoryID > 0)
                    WhereString.AppendFormat(" and B.SiteCategoryID = {0} ", query.SiteCategoryID);

                // A nullable flag: null means no filter, true and false become 1 and 0.
                if (query.IsPublic != null)
                    WhereString.AppendFormat(" and B.IsPublic = {0} ", query.IsPublic.Value ? 1 : 0);

                if (query.UserID > 0)
                    WhereString.AppendFormat(" and B.UserID = {0} ", query.UserID);

                // Matches bookmarks that any user tagged with this exact name by joining tag,
                // tag-link and user-bookmark tables. Single quotes in the name are doubled so it
                // stays inside the T-SQL string literal; O'Neil becomes O''Neil.
                if (!string.IsNullOrEmpty(query.TagName))

                    WhereString.AppendFormat(" and B.BookmarkID in " +
                    "(select UB.BookmarkID from pribenix_BookmarkUserTags u inner join pribenix_UserBookmarksInUserTags I on U.TagID = I.TagID inner join pribenix_UserBookmarks UB on I.ItemID = UB.UserBookmarkID where u.TagName='{0}') "
                        , query.TagName.Replace("'", "''"));

                // Substring match on the title; quotes are doubled the same way, but % and _ in
                // the keywords keep their LIKE wildcard meaning.
                if (!string.IsNullOrEmpty(query.TitleKeywords))
                    WhereString.AppendFormat(" and B.Title like '%{0}%' ", query.TitleKeywords.Replace("'", "''"));

                if (query.AuditingStatusForDisplay != null)
                {

                    // The filter compares the stored status to the integer value of the display
                    // enum member itself: equality for most members, strict greater-than for the
                    // two *_GREATER_THAN_REJECTED members. A member matching no case adds no
                    // filter.
                    switch (query.AuditingStatusForDisplay.Value)
                    {
                        case AuditingStatusesForDisplay.REJECTED: WhereString.AppendFormat(" and B.AuditingStatus = {0} ", (int)query.AuditingStatusForDisplay.Value); break;
                        case AuditingStatusesForDisplay.ALL: WhereString.AppendFormat(" and B.AuditingStatus = {0} ", (int)query.AuditingStatusForDisplay.Value); break;
                        case AuditingStatusesForDisplay.ALL_GREATER_THAN_REJECTED: WhereString.AppendFormat(" and B.AuditingStatus > {0} ", (int)query.AuditingStatusForDisplay.Value); break;
                        case AuditingStatusesForDisplay.WAITING: WhereString.AppendFormat(" and B.AuditingStatus = {0} ", (int)query.AuditingStatusForDisplay.Value); break;
                        case AuditingStatusesForDisplay.WAITING_GREATER_THAN_REJECTED: WhereString.AppendFormat(" and B.AuditingStatus > {0} ", (int)query.AuditingStatusForDisplay.Value); break;
                        case AuditingStatusesForDisplay.SUCCESS: WhereString.AppendFormat(" and B.AuditingStatus = {0} ", (int)query.AuditingStatusForDisplay.Value); break;
                    }

                }

                
                //Order by
                StringBuilder OrderBySQl = new StringBuilder(" ORDER BY ");
                // Unknown sort keys fall back to DateCreated. Ascending is the default; only
                // Descending appends desc.
                switch (query.SortBy)
                {
                    case BookmarkSortBy.CreateDate: OrderBySQl.Append(" B.DateCreated "); break;
                    case BookmarkSortBy.UserCount: OrderBySQl.Append(" B.UserCount "); break;
                    case BookmarkSortBy.HitTimes: OrderBySQl.Append(" B.HitTimes "); break;
                    case BookmarkSortBy.DayHitTimes: OrderBySQl.Append(" B.DayHitTimes "); break;
                    case BookmarkSortBy.WeekHitTimes: OrderBySQl.Append(" B.WeekHitTimes "); break;
                    case BookmarkSortBy.CommentCount: OrderBySQl.Append(" B.CommentCount "); break;
                    case BookmarkSortBy.BackerCount: OrderBySQl.Append(" B.BackerCount "); break;

                    default: OrderBySQl.Append(" B.DateCreated "); break;
                }

                if (query.SortOrder == DalroNia.Common.SortOrder.Descending) OrderBySQl.Append(" desc ");

                // The count statement gets the same FROM and WHERE as the ID list but no ORDER BY.
                // Example with owner dbo, SiteCategoryID 5, PageSize 20, PageIndex 3, HitTimes
                // descending: the ID statement ends "select Top 60 B.BookmarkID FROM
                // dbo.pribenix_Bookmarks B WHERE 1 = 1 and B.SiteCategoryID = 5 ORDER BY
                // B.HitTimes desc", and the count statement ends "select count(B.BookmarkID) FROM
                // dbo.pribenix_Bookmarks B WHERE 1 = 1 and B.SiteCategoryID = 5".
                sqlCount.Append(FromString.ToString());
                sqlCount.Append(WhereString.ToString());

                sqlPopulate.Append(FromString.ToString());
                sqlPopulate.Append(WhereString.ToString());
                sqlPopulate.Append(OrderBySQl.ToString());

                // The generated text goes to the procedure as an NText parameter rather than being
                // executed directly; the procedure runs it.
                command.Parameters.Add("@SqlPopulate", SqlDbType.NText).Value = sqlPopulate.ToString();

                // Converted to 0-based for the procedure: caller page 3 is sent as 2.
                command.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex - 1;
                command.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.PageSize;
                command.Parameters.Add("@IncludeTags", SqlDbType.Bit).Value = query.IncludeTags;

                command.Parameters.Add("@sqlCount", SqlDbType.NText).Value = sqlCount.ToString();
                command.Parameters.Add("@returnRecordCount", SqlDbType.Bit).Value = returnRecordCount;

                PagingDataSet<Bookmark> bookmarks = new PagingDataSet<Bookmark>();

                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection);

                // The first result set is read as full bookmark rows in the order the procedure
                // returns them.
                while (reader.Read())
                {
                    bookmarks.Records.Add(PopulateBookmarkFromIDataReader(reader));
                }

                // Each tag row carries its BookmarkID and is attached to the first record with
                // that ID, found by a linear scan. Rows for bookmarks not on this page are skipped
                // without being parsed. Per bookmark, tag names are de-duplicated
                // case-insensitively as in GetBookmark.
                if (query.IncludeTags && reader.NextResult())
                    while (reader.Read())
                    {
                        int bookmarkID = Convert.ToInt32(reader["BookmarkID"]);

                        foreach (Bookmark bookmark in bookmarks.Records)
                        {

                            if (bookmark.BookmarkID == bookmarkID)
                            {
                                bool existing = false;
                                UserTag userTag = UserTagDataProvider.PopulateUserTagFromIDataReader(reader, false);

                                foreach (UserTag tag in bookmark.Tags)
                                {
                                    if (tag.TagName.Equals(userTag.TagName, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        existing = true;
                                        break;
                                    }
                                }

                                if (!existing)
                                    bookmark.Tags.Add(userTag);

                                break;
                            }
                        }
                    }

                // The count is the next result set after the tags, or the second set when tags
                // were not requested. With MaxRecords set, the total is capped so page counts
                // never exceed the cap: a count of 500 with MaxRecords 100 reports 100.
                if (returnRecordCount)
                {
                    if (reader.NextResult() && reader.Read())
                        bookmarks.TotalRecords = Convert.ToInt32(reader[0]);

                    if (query.MaxRecords > 0)
                    {
                        if (bookmarks.TotalRecords > query.MaxRecords)
                            bookmarks.TotalRecords = query.MaxRecords;
                    }
                }
                else
                    bookmarks.TotalRecords = bookmarks.Records.Count;


                reader.Close();

                command.Dispose();
                connection.Close();

                // The caller's 1-based PageIndex is stored, not the 0-based value sent to the
                // procedure.
                bookmarks.PageIndex = query.PageIndex;
                bookmarks.PageSize = query.PageSize;

                return bookmarks;
            }
        }

        /// <summary>
        /// Same two-statement paging scheme as GetBookmarks over user bookmarks, with filters on
        /// user, bookmark, user category, visibility, auditing status and tag, and an extra
        /// IncludeBookmarks flag passed to the procedure.
        /// </summary>
        public override PagingDataSet<UserBookmark> GetUserBookmarks(UserBookmarkQuery query)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_UserBookmarks_Get", connection);
                command.CommandType = CommandType.StoredProcedure;

                bool returnRecordCount = true;

                StringBuilder sqlCount = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");
                StringBuilder sqlPopulate = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");

                //判断分页的查询
                if (!query.EnablePaging)
                {
                    sqlPopulate.AppendFormat(" Top {0} ", query.PageSize);
                    returnRecordCount = false;
                }
                else
                {
                    if (query.MaxRecords > 0)
                    {
                        sqlPopulate.AppendFormat(" Top {0} ", query.MaxRecords);
                    }
                    else
                    {
                        sqlPopulate.AppendFormat(" Top {0} "
                        , query.PageSize * query.PageIndex);
                    }
                }

                sqlCount.Append(" count(B.UserBookmarkID) ");
                sqlPopulate.Append(" B.UserBookmarkID ");

                // IDs selected here are UserBookmarkIDs, and the count counts the same column.
                StringBuilder FromString = new StringBuilder(" FROM " + databaseOwner + ".pribenix_UserBookmarks B ");

                StringBuilder WhereString = new StringBuilder(" WHERE 1 = 1 ");

                //Where SQL
                if (query.UserID > 0)
                    WhereString.AppendFormat(" and B.UserID = {0} ", query.UserID);

                if (query.BookmarkID > 0)
                    WhereString.AppendFormat(" and B.BookmarkID = {0} ", query.BookmarkID);

                if (query.UserCategoryID > 0)
                    WhereString.AppendFormat(" and B.UserCategoryID = {0} ", query.UserCategoryID);

                if (query.IsPublic != null)
                    WhereString.AppendFormat(" and B.IsPublic = {0} ", query.IsPublic.Value ? 1 : 0);

                if (query.AuditingStatusForDisplay != null)
                {
                    switch (query.AuditingStatusForDisplay.Value)
                    {
                        case AuditingStatusesForDisplay.REJECTED: WhereString.AppendFormat(" and B.AuditingStatus = {0} ", (int)query.AuditingStatusForDisplay.Value); break;
                        case AuditingStatusesForDisplay.ALL: WhereString.AppendFormat(" and B.AuditingStatus = {0} ", (int)query.AuditingStatusForDisplay.Value); break;
                        case AuditingStatusesForDisplay.ALL_GREATER_THAN_REJECTED: WhereString.AppendFormat(" and B.AuditingStatus > {0} ", (int)query.AuditingStatusForDisplay.Value); break;
                        case AuditingStatusesForDisplay.WAITING: WhereString.AppendFormat(" and B.AuditingStatus = {0} ", (int)query.AuditingStatusForDisplay.Value); break;
                        case AuditingStatusesForDisplay.WAITING_GREATER_THAN_REJECTED: WhereString.AppendFormat(" and B.AuditingStatus > {0} ", (int)query.AuditingStatusForDisplay.Value); break;
                        case AuditingStatusesForDisplay.SUCCESS: WhereString.AppendFormat(" and B.AuditingStatus = {0} ", (int)query.AuditingStatusForDisplay.Value); break;
                    }
                }

                // Selects user bookmarks directly linked to a tag with this name; quotes are
                // doubled as in GetBookmarks.
                if (!string.IsNullOrEmpty(query.TagName))
                    WhereString.AppendFormat(" and B.UserBookmarkID in (select I.ItemID from pribenix_BookmarkUserTags u inner join pribenix_UserBookmarksInUserTags I on U.TagID = I.TagID where u.TagName='{0}') "
                        , query.TagName.Replace("'", "''"));


                //Order by
                StringBuilder OrderBySQl = new StringBuilder(" ORDER BY ");
                // Only CreateDate and Rate append a column to the ORDER BY clause.
                switch (query.SortBy)
                {
                    case UserBookmarkSortBy.CreateDate: OrderBySQl.Append(" B.DateCreated "); break;
                    case UserBookmarkSortBy.Rate: OrderBySQl.Append(" B.Rate "); break;

                }
                if (query.SortOrder == DalroNia.Common.SortOrder.Descending) OrderBySQl.Append(" desc ");

                sqlCount.Append(FromString.ToString());
                sqlCount.Append(WhereString.ToString());

                sqlPopulate.Append(FromString.ToString());
                sqlPopulate.Append(WhereString.ToString());
                sqlPopulate.Append(OrderBySQl.ToString());

                command.Parameters.Add("@SqlPopulate", SqlDbType.NText).Value = sqlPopulate.ToString();

                command.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex - 1;
                command.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.PageSize;
                command.Parameters.Add("@IncludeTags", SqlDbType.Bit).Value = query.IncludeTags;
                command.Parameters.Add("@IncludeBookmarks", SqlDbType.Bit).Value = query.IncludeBookmarks;

                command.Parameters.Add("@sqlCount", SqlDbType.NText).Value = sqlCount.ToString();
                command.Parameters.Add("@returnRecordCount", SqlDbType.Bit).Value = returnRecordCount;

                PagingDataSet<UserBookmark> userBookmarks = new PagingDataSet<UserBookmark>();

                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection);

                while (reader.Read())
                {
                    userBookmarks.Records.Add(PopulateUserBookmarkFromIDataReader(reader));
                }

                // When the tag set exists, every record first gets an empty UserTags list, then
                // each tag row is added to the first record whose UserBookmarkID matches. No name
                // de-duplication happens here, unlike the shared-bookmark query.
                if (query.IncludeTags && reader.NextResult())
                {
                    foreach (UserBookmark userBookmark in userBookmarks.Records)
                    {
                        if (userBookmark != null) userBookmark.UserTags = new List<UserTag>();
                    }

                    while (reader.Read())
                    {
                        int userBookmarkID = Convert.ToInt32(reader["UserBookmarkID"]);
                        foreach (UserBookmark userBookmark in userBookmarks.Records)
                        {
                            if (userBookmark.UserBookmarkID == userBookmarkID)
                            {
                                userBookmark.UserTags.Add(UserTagDataProvider.PopulateUserTagFromIDataReader(reader, false));

                                break;
                            }
                        }
                    }
                }

                if (returnRecordCount)
                {
                    if (reader.NextResult() && reader.Read())
                        userBookmarks.TotalRecords = Convert.ToInt32(reader[0]);

                    if (query.MaxRecords > 0)
                    {
                        if (userBookmarks.TotalRecords > query.MaxRecords)
                            userBookmarks.TotalRecords = query.MaxRecords;
                    }
                }
                else
                    userBookmarks.TotalRecords = userBookmarks.Records.Count;


                reader.Close();

                command.Dispose();
                connection.Close();

                userBookmarks.PageIndex = query.PageIndex;
                userBookmarks.PageSize = query.PageSize;

                return userBookmarks;
            }
        }

        /// <summary>
        /// Returns the first row of the comment procedure as a comment, or null when it returns no
        /// rows.
        /// </summary>
        public override BookmarkComment GetBookmarkComment(int commentID)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_BookmarkComment_Get", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@CommentID", SqlDbType.Int).Value = commentID;

                BookmarkComment comment = null;

                connection.Open();
                // The connection is closed by CloseConnection or the Close below; the reader
                // itself is not closed explicitly here.
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection);

                if (reader.Read())
                {
                    comment = PopulateBookmarkCommentFromIDataReader(reader);
                }
                connection.Close();

                return comment;
            }
        }

        /// <summary>
        /// Paging query over comments using the same two-statement scheme. The reader yields
        /// comment rows and then, if paging is on, the count; there is no tag result set.
        /// </summary>
        public override PagingDataSet<BookmarkComment> GetBookmarkComments(BookmarkCommentQuery query)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_BookmarkComments_Get", connection);
                command.CommandType = CommandType.StoredProcedure;

                bool returnRecordCount = true;

                StringBuilder sqlCount = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");
                StringBuilder sqlPopulate = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");

                //判断分页的查询
                if (!query.EnablePaging)
                {
                    sqlPopulate.AppendFormat(" Top {0} ", query.PageSize);
                    returnRecordCount = false;
                }
                else
                {
                    if (query.MaxRecords > 0)
                    {
                        sqlPopulate.AppendFormat(" Top {0} ", query.MaxRecords);
                    }
                    else
                    {
                        sqlPopulate.AppendFormat(" Top {0} "
                        , query.PageSize * query.PageIndex);
                    }
                }

                sqlCount.Append(" count(C.CommentID) ");
                sqlPopulate.Append(" C.CommentID ");

                StringBuilder FromString = new StringBuilder(" FROM " + databaseOwner + ".pribenix_BookmarkComments C ");

                StringBuilder WhereString = new StringBuilder(" WHERE 1 = 1 ");

                //Where SQL
                if (query.UserID > 0)
                    WhereString.AppendFormat(" and C.UserID = {0} ", query.UserID);

                if (query.BookmarkID > 0)
                    WhereString.AppendFormat(" and C.BookmarkID = {0} ", query.BookmarkID);


                // Substring match on comment bodies, with quotes doubled; LIKE wildcards in the
                // keywords are not escaped.
                if (!string.IsNullOrEmpty(query.BodyKeywords))
                    WhereString.AppendFormat(" and C.Body like '%{0}%' ", query.BodyKeywords.Replace("'", "''"));


                if (query.AuditingStatusForDisplay != null)
                {
                    switch (query.AuditingStatusForDisplay.Value)
                    {
                        // Same status mapping as the bookmark queries, applied to the comment
                        // table's AuditingStatus column.
                        case AuditingStatusesForDisplay.REJECTED: WhereString.AppendFormat(" and C.AuditingStatus = {0} ", (int)query.AuditingStatusForDisplay.Value); break;
                        case AuditingStatusesForDisplay.ALL: WhereString.AppendFormat(" and C.AuditingStatus = {0} ", (int)query.AuditingStatusForDisplay.Value); break;
                        case AuditingStatusesForDisplay.ALL_GREATER_THAN_REJECTED: WhereString.AppendFormat(" and C.AuditingStatus > {0} ", (int)query.AuditingStatusForDisplay.Value); break;
                        case AuditingStatusesForDisplay.WAITING: WhereString.AppendFormat(" and C.AuditingStatus = {0} ", (int)query.AuditingStatusForDisplay.Value); break;
                        case AuditingStatusesForDisplay.WAITING_GREATER_THAN_REJECTED: WhereString.AppendFormat(" and C.AuditingStatus > {0} ", (int)query.AuditingStatusForDisplay.Value); break;
                        case AuditingStatusesForDisplay.SUCCESS: WhereString.AppendFormat(" and C.AuditingStatus = {0} ", (int)query.AuditingStatusForDisplay.Value); break;
                    }

                }



                //Order by
                StringBuilder OrderBySQl = new StringBuilder(" ORDER BY ");
                // Any sort key other than BackerCount orders by creation date.
                switch (query.SortBy)
                {
                    case BookmarkCommentSortBy.CreateDate: OrderBySQl.Append(" C.DateCreated "); break;
                    case BookmarkCommentSortBy.BackerCount: OrderBySQl.Append(" C.BackerCount "); break;

                    default: OrderBySQl.Append(" C.DateCreated "); break;
                }

                if (query.SortOrder == DalroNia.Common.SortOrder.Descending) OrderBySQl.Append(" desc ");

                sqlCount.Append(FromString.ToString());
                sqlCount.Append(WhereString.ToString());

                sqlPopulate.Append(FromString.ToString());
                sqlPopulate.Append(WhereString.ToString());
                sqlPopulate.Append(OrderBySQl.ToString());

                command.Parameters.Add("@SqlPopulate", SqlDbType.NText).Value = sqlPopulate.ToString();

                command.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex - 1;
                command.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.PageSize;

                command.Parameters.Add("@sqlCount", SqlDbType.NText).Value = sqlCount.ToString();
                command.Parameters.Add("@returnRecordCount", SqlDbType.Bit).Value = returnRecordCount;

                PagingDataSet<BookmarkComment> comments = new PagingDataSet<BookmarkComment>();

                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection);

                while (reader.Read())
                {
                    comments.Records.Add(PopulateBookmarkCommentFromIDataReader(reader));
                }

                if (returnRecordCount)
                {
                    if (reader.NextResult() && reader.Read())
                        comments.TotalRecords = Convert.ToInt32(reader[0]);

                    if (query.MaxRecords > 0)
                    {
                        if (comments.TotalRecords > query.MaxRecords)
                            comments.TotalRecords = query.MaxRecords;
                    }
                }
                else
                    comments.TotalRecords = comments.Records.Count;


                reader.Close();

                command.Dispose();
                connection.Close();

                comments.PageIndex = query.PageIndex;
                comments.PageSize = query.PageSize;

                return comments;
            }
        }

        /// <summary>
        /// Paging query over votes, filtered by user, bookmark and backer flag. Votes always sort
        /// by creation date, ascending unless Descending is requested.
        /// </summary>
        public override PagingDataSet<BookmarkVote> GetBookmarkVotes(BookmarkVoteQuery query)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_BookmarkVotes_Get", connection);
                command.CommandType = CommandType.StoredProcedure;

                bool returnRecordCount = true;

                StringBuilder sqlCount = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");
                StringBuilder sqlPopulate = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");

                //判断分页的查询
                if (!query.EnablePaging)
                {
                    sqlPopulate.AppendFormat(" Top {0} ", query.PageSize);
                    returnRecordCount = false;
                }
                else
                {
                    if (query.MaxRecords > 0)
                    {
                        sqlPopulate.AppendFormat(" Top {0} ", query.MaxRecords);
                    }
                    else
                    {
                        sqlPopulate.AppendFormat(" Top {0} "
                        , query.PageSize * query.PageIndex);
                    }
                }

                sqlCount.Append(" count(V.VoteID) ");
                sqlPopulate.Append(" V.VoteID ");

                StringBuilder FromString = new StringBuilder(" FROM " + databaseOwner + ".pribenix_BookmarkVotes V ");

                StringBuilder WhereString = new StringBuilder(" WHERE 1 = 1 ");

                //Where SQL
                if (query.UserID > 0)
                    WhereString.AppendFormat(" and V.UserID = {0} ", query.UserID);

                if (query.BookmarkID > 0)
                    WhereString.AppendFormat(" and V.BookmarkID = {0} ", query.BookmarkID);


                // Null means both kinds of vote are returned; true and false become 1 and 0.
                if (query.IsBacker != null)
                    WhereString.AppendFormat(" and V.IsBacker = {0} ", query.IsBacker.Value ? 1 : 0);


                StringBuilder OrderBySQl = new StringBuilder(" ORDER BY ");
                switch (query.SortBy)
                {
                    case BookmarkVoteSortBy.CreateDate: OrderBySQl.Append(" V.DateCreated "); break;
                    default: OrderBySQl.Append(" V.DateCreated "); break;
                }

                if (query.SortOrder == DalroNia.Common.SortOrder.Descending) OrderBySQl.Append(" desc ");

                sqlCount.Append(FromString.ToString());
                sqlCount.Append(WhereString.ToString());

                sqlPopulate.Append(FromString.ToString());
                sqlPopulate.Append(WhereString.ToString());
                sqlPopulate.Append(OrderBySQl.ToString());

                command.Parameters.Add("@SqlPopulate", SqlDbType.NText).Value = sqlPopulate.ToString();

                command.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex - 1;
                command.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.PageSize;

                command.Parameters.Add("@sqlCount", SqlDbType.NText).Value = sqlCount.ToString();
                command.Parameters.Add("@returnRecordCount", SqlDbType.Bit).Value = returnRecordCount;

                PagingDataSet<BookmarkVote> votes = new PagingDataSet<BookmarkVote>();

                connection.Open();
                SqlDataReader reader = command.ExecuteReader(CommandBehavior.CloseConnection);

                while (reader.Read())
                {
                    votes.Records.Add(PopulateBookmarkVoteFromIDataReader(reader));
                }

                // Count handling matches the other list queries: read from the second result set
                // when paging, otherwise the number of rows read.
                if (returnRecordCount)
                {
                    if (reader.NextResult() && reader.Read())
                        votes.TotalRecords = Convert.ToInt32(reader[0]);

                    if (query.MaxRecords > 0)
                    {
                        if (votes.TotalRecords > query.MaxRecords)
                            votes.TotalRecords = query.MaxRecords;
                    }
                }
                else
                    votes.TotalRecords = votes.Records.Count;


                reader.Close();

                command.Dispose();
                connection.Close();

                votes.PageIndex = query.PageIndex;
                votes.PageSize = query.PageSize;

                return votes;
            }
        }

        /// <summary>
        /// Flushes accumulated view counts, one procedure execution per dictionary entry, with the
        /// key sent as the item ID and only WebViewCount sent. There is no transaction, so a
        /// failure midway leaves earlier entries saved. The dictionary is not cleared here;
        /// emptying the queue is up to the caller.
        /// </summary>
        public override void SaveBookmarkCounterQueue(Dictionary<int, CountObject> countObjects)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_BookmarkView_Add", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@ItemID", SqlDbType.Int);
                command.Parameters.Add("@WebViewCount", SqlDbType.Int);

                connection.Open();

                foreach (KeyValuePair<int, CountObject> countObject in countObjects)
                {
                    command.Parameters["@ItemID"].Value = countObject.Key;
                    command.Parameters["@WebViewCount"].Value = countObject.Value.WebViewCount;
                    command.ExecuteNonQuery();
                }

                connection.Close();
            }

        }

        /// <summary>
        /// Constructs a connection without opening it and reads the ConnectionString property on
        /// every call, so a changed value applies to the next operation. Only exceptions thrown by
        /// the SqlConnection constructor, such as a malformed string, are turned into a
        /// PRIBENIXException. Failures to reach the server surface later from Open with their
        /// original type.
        /// </summary>
        private SqlConnection GetSqlConnection()
        {
            try
            {
                return new SqlConnection(ConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionType.OTHER, "SQL Connection String is invalid.");
            }
        }

        /// <summary>
        /// A setter is exposed, so the connection string can be changed after construction; calls
        /// already in progress keep the connection they built.
        /// </summary>
        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        /// <summary>
        /// Deletes a user's bookmark data through one procedure call; what is removed is decided
        /// inside the procedure.
        /// </summary>
        public override void DeleteUser(int userID)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_Bookmark_DeleteUser", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;

                connection.Open();
                command.ExecuteNonQuery();
                connection.Close();
            }
        }

        /// <summary>
        /// Passes the user ID and the name of the user who receives the content. Names longer than
        /// 64 characters are truncated to the parameter size before the procedure sees them.
        /// </summary>
        public override void DeleteUserAndReassignContent(int userID, string reassignUserName)
        {
            using (SqlConnection connection = GetSqlConnection())
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_Bookmark_DeleteUserAndReassignContent", connection);
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;

                command.Parameters.Add("@ReassignUserName", SqlDbType.NVarChar,64).Value = reassignUserName;

                connection.Open();
                command.ExecuteNonQuery();
                connection.Close();
            }
        }
    }

    #endregion
}
