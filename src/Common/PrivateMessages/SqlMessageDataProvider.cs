/*
 * SQL Server implementation of the message data provider, covering private messages, reports and
 * the outgoing e-mail queue. Each method opens its own connection from the stored connection
 * string and calls one stored procedure named with the owner prefix. The connection closes when
 * the using block or the reader ends. Paged reads expect two result sets: the page rows first,
 * then one row holding TotalRecords. The two create calls read new IDs from output parameters and
 * write them onto the objects passed in.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net.Mail;

namespace DalroNia.Common
{
    /// <summary>
    /// 私信、举报与邮件队列的数据提供者（SQL Server）
    /// </summary>
    public class SqlMessageDataProvider : MessageDataProvider
    {
        /// <summary>
        /// Schema owner that is put in front of every procedure name. The constructor always
        /// overwrites this default.
        /// </summary>
        private string databaseOwner = "dbo";
        private string connectionString = null;

        /// <summary>
        /// Nothing is checked here. A bad owner or connection string only shows up when a method
        /// first opens a connection or runs a procedure.
        /// </summary>
        public SqlMessageDataProvider(string databaseOwner, string connectionString)
        {
            this.databaseOwner = databaseOwner;
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Builds a stored-procedure command named owner.procedure, for example
        /// dbo.pribenix_PrivateMessage_Get. The caller still opens the connection.
        /// </summary>
        private SqlCommand CreateCommand(SqlConnection connection, string procedureName)
        {
            SqlCommand command = new SqlCommand(databaseOwner + "." + procedureName, connection);
            command.CommandType = CommandType.StoredProcedure;
            return command;
        }

        private void ExecuteNonQuery(string procedureName, params object[] nameValues)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, procedureName);
                // The index steps by two, so item i is a name and item i+1 is its value. The array
                // must therefore hold an even number of items; with an odd count the final i+1
                // lookup is out of range.
                for (int i = 0; i < nameValues.Length; i += 2)
                    command.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1]);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        #region 私信

        /// <summary>
        /// Creates a thread and its first post in a single procedure call. It then stores the
        /// database-assigned ThreadID and PostID on the message, which SendMessage relies on
        /// afterwards.
        /// </summary>
        public override void CreatePrivateMessage(PrivateMessage message)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_PrivateMessage_Create");
                command.Parameters.Add("@SenderUserID", SqlDbType.Int).Value = message.SenderUserID;
                // Null strings are sent as empty strings, so the procedure never receives DBNull
                // for these columns.
                command.Parameters.Add("@Sender", SqlDbType.NVarChar, 64).Value = message.Sender ?? string.Empty;
                command.Parameters.Add("@ReceiverUserID", SqlDbType.Int).Value = message.ReceiverUserID;
                command.Parameters.Add("@Receiver", SqlDbType.NVarChar, 64).Value = message.Receiver ?? string.Empty;
                command.Parameters.Add("@Subject", SqlDbType.NVarChar, 256).Value = message.Subject ?? string.Empty;
                command.Parameters.Add("@Body", SqlDbType.NText).Value = message.Body ?? string.Empty;
                command.Parameters.Add("@MessageType", SqlDbType.Int).Value = (int)message.MessageType;
                command.Parameters.Add("@IsLocked", SqlDbType.Bit).Value = message.IsLocked;
                // Output parameters that carry back the new thread ID and first-post ID. They can
                // only be read after ExecuteNonQuery returns.
                command.Parameters.Add("@ThreadID", SqlDbType.Int).Direction = ParameterDirection.Output;
                command.Parameters.Add("@PostID", SqlDbType.Int).Direction = ParameterDirection.Output;
                connection.Open();
                command.ExecuteNonQuery();
                // The direct int casts assume the procedure sets both outputs; a DBNull value
                // would make the cast throw.
                message.ThreadID = (int)command.Parameters["@ThreadID"].Value;
                message.PostID = (int)command.Parameters["@PostID"].Value;
            }
        }

        /// <summary>
        /// Adds a reply to an existing thread. The receiver ID is passed separately, because
        /// ReplyMessage works it out from who wrote the post.
        /// </summary>
        public override void CreatePrivateMessagePost(PrivateMessagePost post, int receiverUserID)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_PrivateMessagePost_Create");
                command.Parameters.Add("@ThreadID", SqlDbType.Int).Value = post.ThreadID;
                command.Parameters.Add("@ParentPostID", SqlDbType.Int).Value = post.ParentPostID;
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = post.UserID;
                command.Parameters.Add("@Author", SqlDbType.NVarChar, 64).Value = post.Author ?? string.Empty;
                command.Parameters.Add("@Subject", SqlDbType.NVarChar, 256).Value = post.Subject ?? string.Empty;
                command.Parameters.Add("@Body", SqlDbType.NText).Value = post.Body ?? string.Empty;
                command.Parameters.Add("@ReceiverUserID", SqlDbType.Int).Value = receiverUserID;
                command.Parameters.Add("@PostID", SqlDbType.Int).Direction = ParameterDirection.Output;
                connection.Open();
                command.ExecuteNonQuery();
                // The new reply's ID is written onto the caller's post object, which ReplyMessage
                // then passes to the reply event.
                post.PostID = (int)command.Parameters["@PostID"].Value;
            }
        }

        /// <summary>
        /// Reads a thread from two result sets: a single header row, then its posts. Returns null
        /// when the first set is empty.
        /// </summary>
        public override PrivateMessage GetPrivateMessage(int threadID)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_PrivateMessage_Get");
                command.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;
                connection.Open();
                // CloseConnection ties the connection to the reader, so disposing the reader also
                // closes the connection.
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (!dr.Read())
                        return null;
                    PrivateMessage message = new PrivateMessage();
                    message.ThreadID = (int)dr["ThreadID"];
                    message.SenderUserID = (int)dr["SenderUserID"];
                    message.Sender = (string)dr["Sender"];
                    message.ReceiverUserID = (int)dr["ReceiverUserID"];
                    message.Receiver = (string)dr["Receiver"];
                    message.Subject = (string)dr["Subject"];
                    message.Body = (string)dr["Body"];
                    message.MessageType = (PrivateMessageType)(int)dr["MessageType"];
                    message.IsLocked = (bool)dr["IsLocked"];
                    message.CreateDate = (DateTime)dr["CreateDate"];

                    // Moves to the posts result set. The message columns have to be read before
                    // this call, because the reader cannot go back.
                    dr.NextResult();
                    while (dr.Read())
                    {
                        PrivateMessagePost post = new PrivateMessagePost();
                        post.PostID = (int)dr["PostID"];
                        post.ThreadID = (int)dr["ThreadID"];
                        post.ParentPostID = (int)dr["ParentPostID"];
                        post.UserID = (int)dr["UserID"];
                        post.Author = (string)dr["Author"];
                        post.Subject = (string)dr["Subject"];
                        post.Body = (string)dr["Body"];
                        post.PostDate = (DateTime)dr["PostDate"];
                        // A post with ParentPostID 0 is the thread's opening post. Only its ID is
                        // kept, on message.PostID, and it is left out of Posts. Every other post
                        // is added to Posts in the order the procedure returns them.
                        if (post.ParentPostID == 0)
                            message.PostID = post.PostID;
                        else
                            message.Posts.Add(post);
                    }
                    return message;
                }
            }
        }

        /// <summary>
        /// Reads one page of the user's inbox. The first result set fills Records and the second
        /// gives TotalRecords across all pages. PageIndex and PageSize are copied from the query,
        /// so they match the request even when the page is empty.
        /// </summary>
        public override PagingDataSet<PrivateMessageInboxItem> GetPrivateMessagesFromInbox(PrivateMessageInboxItemQuery query)
        {
            PagingDataSet<PrivateMessageInboxItem> data = new PagingDataSet<PrivateMessageInboxItem>();
            data.PageIndex = query.PageIndex;
            data.PageSize = query.PageSize;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_PrivateMessages_GetInbox");
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = query.UserID;
                command.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.PageSize;
                command.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex;
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        data.Records.Add(new PrivateMessageInboxItem
                        {
                            ThreadID = (int)dr["ThreadID"],
                            SenderUserID = (int)dr["SenderUserID"],
                            Sender = (string)dr["Sender"],
                            Subject = (string)dr["Subject"],
                            IsRead = (bool)dr["IsRead"],
                            LastModified = (DateTime)dr["LastModified"]
                        });
                    }
                    // If the procedure returns no count row, TotalRecords is left unset.
                    dr.NextResult();
                    if (dr.Read())
                        data.TotalRecords = (int)dr["TotalRecords"];
                }
            }
            return data;
        }

        /// <summary>
        /// Uses the same two-result-set paging as the inbox, for threads the user sent. Outbox rows
        /// carry no read flag.
        /// </summary>
        public override PagingDataSet<PrivateMessageOutboxItem> GetPrivateMessagesFromOutbox(PrivateMessageOutboxItemQuery query)
        {
            PagingDataSet<PrivateMessageOutboxItem> data = new PagingDataSet<PrivateMessageOutboxItem>();
            data.PageIndex = query.PageIndex;
            data.PageSize = query.PageSize;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_PrivateMessages_GetOutbox");
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = query.UserID;
                command.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.PageSize;
                command.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex;
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        data.Records.Add(new PrivateMessageOutboxItem
                        {
                            ThreadID = (int)dr["ThreadID"],
                            ReceiverUserID = (int)dr["ReceiverUserID"],
                            Receiver = (string)dr["Receiver"],
                            Subject = (string)dr["Subject"],
                            LastModified = (DateTime)dr["LastModified"]
                        });
                    }
                    dr.NextResult();
                    if (dr.Read())
                        data.TotalRecords = (int)dr["TotalRecords"];
                }
            }
            return data;
        }

        /// <summary>
        /// Gets the unread count through an output parameter instead of a result set.
        /// </summary>
        public override int GetNoReadCount(int userID)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_PrivateMessages_GetNoReadCount");
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                command.Parameters.Add("@NoReadCount", SqlDbType.Int).Direction = ParameterDirection.Output;
                connection.Open();
                command.ExecuteNonQuery();
                // The output is read inside the using block, before the connection is disposed. A
                // DBNull output would make the int cast throw.
                return (int)command.Parameters["@NoReadCount"].Value;
            }
        }

        public override void SetReadFlag(int userID, int threadID, bool isRead)
        {
            ExecuteNonQuery("pribenix_PrivateMessage_SetReadFlag", "@UserID", userID, "@ThreadID", threadID, "@IsRead", isRead);
        }

        /// <summary>
        /// One procedure serves both boxes. isInbox true removes the thread from the user's inbox
        /// and false removes it from the outbox, matching the two wrappers in PrivateMessages.
        /// </summary>
        public override void DeletePrivateMessageFromBox(int userID, int threadID, bool isInbox)
        {
            ExecuteNonQuery("pribenix_PrivateMessage_DeleteFromBox", "@UserID", userID, "@ThreadID", threadID, "@IsInbox", isInbox);
        }

        #endregion

        #region 举报

        /// <summary>
        /// Pages reports using the same two-result-set layout. completedFirst has three states and
        /// is sent as an int; how each value affects ordering is decided inside the procedure.
        /// </summary>
        public override PagingDataSet<ImpeachReport> GetImpeachReports(bool? completedFirst, int pageSize, int pageIndex)
        {
            PagingDataSet<ImpeachReport> data = new PagingDataSet<ImpeachReport>();
            data.PageIndex = pageIndex;
            data.PageSize = pageSize;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, "pribenix_ImpeachReports_Get");
                // Example: null gives -1, false gives 0 and true gives 1.
                command.Parameters.Add("@CompletedFirst", SqlDbType.Int).Value = completedFirst.HasValue ? (completedFirst.Value ? 1 : 0) : -1;
                command.Parameters.Add("@PageSize", SqlDbType.Int).Value = pageSize;
                command.Parameters.Add("@PageIndex", SqlDbType.Int).Value = pageIndex;
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        data.Records.Add(new ImpeachReport
                        {
                            ReportID = (int)dr["ReportID"],
                            ReporterUserID = (int)dr["ReporterUserID"],
                            Reporter = (string)dr["Reporter"],
                            OriginalUrl = (string)dr["OriginalUrl"],
                            Remark = (string)dr["Remark"],
                            IsCompleted = (bool)dr["IsCompleted"],
                            DateCreated = (DateTime)dr["DateCreated"]
                        });
                    }
                    dr.NextResult();
                    if (dr.Read())
                        data.TotalRecords = (int)dr["TotalRecords"];
                }
            }
            return data;
        }

        /// <summary>
        /// Goes through the pair-based helper, so the ID parameter is inferred as an int.
        /// </summary>
        public override void DeleteImpeachReport(int reportID)
        {
            ExecuteNonQuery("pribenix_ImpeachReport_Delete", "@ReportID", reportID);
        }

        /// <summary>
        /// The bool status is inferred as a bit parameter by the pair-based helper.
        /// </summary>
        public override void UpdateImpeachReportStatus(int reportID, bool isCompleted)
        {
            ExecuteNonQuery("pribenix_ImpeachReport_UpdateStatus", "@ReportID", reportID, "@IsCompleted", isCompleted);
        }

        #endregion

        #region 邮件队列

        /// <summary>
        /// Queues an e-mail by storing its fields instead of sending it. A null From is stored as
        /// an empty string, and the To list is stored in its string form. Only From, To, Subject,
        /// Body and IsBodyHtml are passed; other MailMessage fields are not.
        /// </summary>
        public override void EnqueueEmail(MailMessage message)
        {
            ExecuteNonQuery("pribenix_EmailQueue_Enqueue",
                "@MailFrom", message.From == null ? string.Empty : message.From.ToString(),
                "@MailTo", message.To.ToString(),
                "@Subject", message.Subject ?? string.Empty,
                "@Body", message.Body ?? string.Empty,
                "@IsBodyHtml", message.IsBodyHtml);
        }

        #endregion
    }
}
