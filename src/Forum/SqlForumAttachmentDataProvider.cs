/*
 * Implements ForumAttachmentDataProvider for SQL Server by calling stored procedures whose names
 * are prefixed with databaseOwner. Every call opens its own connection from the stored connection
 * string and disposes it before returning. Writes go through ExecuteNonQuery, calls that return a
 * column of integers go through ReadIDs, and full attachment rows are mapped by
 * PopulateForumAttachmentFromIDataReader. Attachments are tied to posts (AssociateID sent as
 * @PostID) and to sections (OwnerID sent as @SectionID).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DalroNia.Application;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛附件的 SQL Server 数据提供者（pribenix_ForumAttachment* 存储过程）
    /// </summary>
    public class SqlForumAttachmentDataProvider : ForumAttachmentDataProvider
    {
        /// <summary>
        /// Joined to every procedure name with a dot, as in dbo.pribenix_ForumAttachment_Get; the
        /// constructor replaces the initial value.
        /// </summary>
        private readonly string databaseOwner = "dbo";
        private readonly string connectionString = null;

        public SqlForumAttachmentDataProvider(string databaseOwner, string connectionString)
        {
            this.databaseOwner = databaseOwner;
            this.connectionString = connectionString;
        }

        private SqlCommand CreateCommand(SqlConnection connection, string procedureName)
        {
            SqlCommand command = new SqlCommand(databaseOwner + "." + procedureName, connection);
            command.CommandType = CommandType.StoredProcedure;
            return command;
        }

        /// <summary>
        /// Each call opens and disposes its own connection, and parameters are added in the order
        /// given.
        /// </summary>
        private void ExecuteNonQuery(string procedureName, params SqlParameter[] parameters)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, procedureName);
                command.Parameters.AddRange(parameters);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads the first column of each row as an int, in the order the procedure returns them;
        /// no rows gives an empty list.
        /// </summary>
        private List<int> ReadIDs(string procedureName, params SqlParameter[] parameters)
        {
            List<int> ids = new List<int>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, procedureName);
                command.Parameters.AddRange(parameters);
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                        ids.Add(Convert.ToInt32(dr[0]));
                }
            }
            return ids;
        }

        /// <summary>
        /// A null value is sent as DBNull, so the procedure receives SQL NULL.
        /// </summary>
        private static SqlParameter Int(string name, int? value)
        {
            return new SqlParameter(name, SqlDbType.Int) { Value = value.HasValue ? (object)value.Value : DBNull.Value };
        }

        public override void CreateAttachment(Attachment attachment)
        {
            // Null when the attachment is not a ForumAttachment; @IsHidden is then sent as false
            // and @Price as 0.
            ForumAttachment forumAttachment = attachment as ForumAttachment;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = CreateCommand(connection, "pribenix_ForumAttachment_Create");
                // The new ID comes back through this output parameter and is copied onto the
                // attachment after the call.
                cmd.Parameters.Add("@AttachmentID", SqlDbType.Int).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("@PostID", SqlDbType.Int).Value = attachment.AssociateID;
                cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = attachment.OwnerID;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = attachment.UserID;
                cmd.Parameters.Add("@FileName", SqlDbType.NVarChar, 512).Value = attachment.FileName;
                cmd.Parameters.Add("@FriendlyFileName", SqlDbType.NVarChar, 512).Value = attachment.FriendlyFileName;
                // A null ContentType is sent as an empty string.
                cmd.Parameters.Add("@ContentType", SqlDbType.NVarChar, 64).Value = attachment.ContentType ?? string.Empty;
                cmd.Parameters.Add("@ContentSize", SqlDbType.Int).Value = (int)attachment.ContentSize;
                cmd.Parameters.Add("@Height", SqlDbType.Int).Value = attachment.Height;
                cmd.Parameters.Add("@Width", SqlDbType.Int).Value = attachment.Width;
                cmd.Parameters.Add("@IsRemote", SqlDbType.Bit).Value = attachment.IsRemote;
                cmd.Parameters.Add("@IsHidden", SqlDbType.Bit).Value = forumAttachment != null && forumAttachment.IsHidden;
                cmd.Parameters.Add("@Price", SqlDbType.Int).Value = forumAttachment == null ? 0 : forumAttachment.Price;
                connection.Open();
                cmd.ExecuteNonQuery();
                attachment.AttachmentID = (int)cmd.Parameters["@AttachmentID"].Value;
                // DateCreated is taken from the web server's clock, not read back from the
                // database.
                attachment.DateCreated = DateTime.Now;
            }
        }

        public override void DeleteAttachment(int attachmentID)
        {
            ExecuteNonQuery("pribenix_ForumAttachment_Delete", Int("@AttachmentID", attachmentID));
        }

        public override void DeleteAttachmentsByAssociateID(int associateID)
        {
            ExecuteNonQuery("pribenix_ForumAttachments_DeleteByPostID", Int("@PostID", associateID));
        }

        public override List<int> DeleteAttachmentsByOwnerID(int ownerID)
        {
            // Whatever IDs the procedure returns as rows are handed back to the caller.
            return ReadIDs("pribenix_ForumAttachments_DeleteBySectionID", Int("@SectionID", ownerID));
        }

        public override Attachment GetAttachment(int attachmentID)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = CreateCommand(connection, "pribenix_ForumAttachment_Get");
                cmd.Parameters.Add(Int("@AttachmentID", attachmentID));
                connection.Open();
                using (SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Only the first row is mapped; no row gives null.
                    if (dr.Read())
                        return PopulateForumAttachmentFromIDataReader(dr);
                }
            }
            return null;
        }

        public override List<Attachment> GetAttachmentsByAssociateID(int associateID)
        {
            List<Attachment> attachments = new List<Attachment>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = CreateCommand(connection, "pribenix_ForumAttachments_GetByPostID");
                cmd.Parameters.Add(Int("@PostID", associateID));
                connection.Open();
                using (SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                        attachments.Add(PopulateForumAttachmentFromIDataReader(dr));
                }
            }
            return attachments;
        }

        public override void SaveAttachmentCounterQueue(Dictionary<int, int> downloadCounts)
        {
            // Makes one procedure call per entry, each on its own connection, with the key as
            // @AttachmentID and the value as @Count; {7: 3} calls it with 7 and 3.
            foreach (KeyValuePair<int, int> pair in downloadCounts)
                ExecuteNonQuery("pribenix_ForumAttachment_IncreaseDownloadCount", Int("@AttachmentID", pair.Key), Int("@Count", pair.Value));
        }

        public override List<int> GetTemporaryAttachmentIDsOfOwner(int userID, int? ownerID)
        {
            // A null ownerID is sent as SQL NULL.
            return ReadIDs("pribenix_ForumTemporaryAttachmentIDs_GetByUserID", Int("@UserID", userID), Int("@SectionID", ownerID));
        }

        public override void UpdateAssociateIDOfAttachment(int attachmentID, int associateID)
        {
            ExecuteNonQuery("pribenix_ForumAttachment_UpdatePostID", Int("@AttachmentID", attachmentID), Int("@PostID", associateID));
        }

        public override bool IsPayOut(int attachmentID, int userID)
        {
            // True when the procedure returns at least one row.
            return ReadIDs("pribenix_ForumAttachmentPayRecord_Get", Int("@AttachmentID", attachmentID), Int("@UserID", userID)).Count > 0;
        }

        public override int GetDownloadCountOfIP(int attachmentID, string userHostAddress, int seconds)
        {
            List<int> counts = ReadIDs("pribenix_ForumAttachmentDownloads_CountOfIP", Int("@AttachmentID", attachmentID),
                new SqlParameter("@UserHostAddress", SqlDbType.NVarChar, 64) { Value = userHostAddress ?? string.Empty }, Int("@Seconds", seconds));
            // The count is the first column of the first row, or 0 when no row comes back; a null
            // address is sent as an empty string.
            return counts.Count > 0 ? counts[0] : 0;
        }

        public override void CreateDownloadRecord(int attachmentID, int userID, string userHostAddress)
        {
            // ForumThreads passes userID 0 for anonymous downloads, and a null address is sent as
            // an empty string.
            ExecuteNonQuery("pribenix_ForumAttachmentDownload_Create", Int("@AttachmentID", attachmentID), Int("@UserID", userID),
                new SqlParameter("@UserHostAddress", SqlDbType.NVarChar, 64) { Value = userHostAddress ?? string.Empty });
        }
    }
}
