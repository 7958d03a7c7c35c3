/*
 * Stores blog attachments in SQL Server by calling stored procedures qualified with the configured
 * database owner. CreateCommand builds a stored-procedure command with an optional @ID parameter.
 * ExecuteNonQuery, ReadIDs and ReadAttachments each open a new connection for a single call and
 * return, respectively, nothing, the first column as integers, or rows mapped through
 * PopulateBlogAttachmentFromIDataReader. Most public overrides just pick a procedure name and one
 * of these helpers; creating an attachment and updating its thread add their own parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DalroNia.Application;

namespace DalroNia.Blog
{
    /// <summary>
    /// 日志附件的 SQL Server 数据提供者（pribenix_BlogAttachment* 存储过程）
    /// </summary>
    public class SqlBlogAttachmentDataProvider : BlogAttachmentDataProvider
    {
        /// <summary>
        /// Schema prefix for procedure names; the constructor always replaces this initial value.
        /// </summary>
        private readonly string databaseOwner = "dbo";
        private readonly string connectionString = null;

        public SqlBlogAttachmentDataProvider(string databaseOwner, string connectionString)
        {
            this.databaseOwner = databaseOwner;
            this.connectionString = connectionString;
        }

        private SqlCommand CreateCommand(SqlConnection connection, string procedureName, int? id)
        {
            // Qualifies the procedure with the owner, so owner dbo gives
            // dbo.pribenix_BlogAttachment_Get.
            SqlCommand command = new SqlCommand(databaseOwner + "." + procedureName, connection);
            command.CommandType = CommandType.StoredProcedure;
            // A null id adds no @ID parameter, which lets CreateAttachment supply its own named
            // parameters instead.
            if (id.HasValue)
                command.Parameters.Add("@ID", SqlDbType.Int).Value = id.Value;
            return command;
        }

        private void ExecuteNonQuery(string procedureName, int id)
        {
            // Each call opens and disposes its own connection, so calls share no connection state.
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, procedureName, id);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        private List<int> ReadIDs(string procedureName, int id)
        {
            List<int> ids = new List<int>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, procedureName, id);
                connection.Open();
                // CloseConnection closes the connection when the reader closes, and the outer
                // using still disposes it.
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                        ids.Add(Convert.ToInt32(dr[0]));
                }
            }
            return ids;
        }

        private List<Attachment> ReadAttachments(string procedureName, int id)
        {
            List<Attachment> attachments = new List<Attachment>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = CreateCommand(connection, procedureName, id);
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                        attachments.Add(PopulateBlogAttachmentFromIDataReader(dr));
                }
            }
            return attachments;
        }

        public override void CreateAttachment(Attachment attachment)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand cmd = CreateCommand(connection, "pribenix_BlogAttachment_Create", null);
                // The procedure writes the new attachment ID into this output parameter, which is
                // read back after execution.
                cmd.Parameters.Add("@AttachmentID", SqlDbType.Int).Direction = ParameterDirection.Output;
                // The attachment's AssociateID is stored as the thread ID.
                cmd.Parameters.Add("@ThreadID", SqlDbType.Int).Value = attachment.AssociateID;
                cmd.Parameters.Add("@OwnerID", SqlDbType.Int).Value = attachment.OwnerID;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = attachment.UserID;
                cmd.Parameters.Add("@FileName", SqlDbType.NVarChar, 512).Value = attachment.FileName;
                cmd.Parameters.Add("@FriendlyFileName", SqlDbType.NVarChar, 512).Value = attachment.FriendlyFileName;
                // A null ContentType is sent as an empty string.
                cmd.Parameters.Add("@ContentType", SqlDbType.NVarChar, 64).Value = attachment.ContentType ?? string.Empty;
                // ContentSize is cast to int to match the Int parameter.
                cmd.Parameters.Add("@ContentSize", SqlDbType.Int).Value = (int)attachment.ContentSize;
                cmd.Parameters.Add("@Height", SqlDbType.Int).Value = attachment.Height;
                cmd.Parameters.Add("@Width", SqlDbType.Int).Value = attachment.Width;
                cmd.Parameters.Add("@IsRemote", SqlDbType.Bit).Value = attachment.IsRemote;
                connection.Open();
                cmd.ExecuteNonQuery();
                // The output ID is read only after ExecuteNonQuery. DateCreated comes from the
                // local clock, not from the database.
                attachment.AttachmentID = (int)cmd.Parameters["@AttachmentID"].Value;
                attachment.DateCreated = DateTime.Now;
            }
        }

        public override void DeleteAttachment(int attachmentID)
        {
            ExecuteNonQuery("pribenix_BlogAttachment_Delete", attachmentID);
        }

        public override void DeleteAttachmentsByAssociateID(int associateID)
        {
            ExecuteNonQuery("pribenix_BlogAttachments_DeleteByThreadID", associateID);
        }

        public override List<int> DeleteAttachmentsByOwnerID(int ownerID)
        {
            // Goes through ReadIDs, so the caller gets the IDs in the delete procedure's result
            // set.
            return ReadIDs("pribenix_BlogAttachments_DeleteByOwnerID", ownerID);
        }

        public override Attachment GetAttachment(int attachmentID)
        {
            List<Attachment> attachments = ReadAttachments("pribenix_BlogAttachment_Get", attachmentID);
            // Returns the first row, or null when the procedure returns no rows.
            return attachments.Count > 0 ? attachments[0] : null;
        }

        public override List<Attachment> GetAttachmentsByAssociateID(int associateID)
        {
            return ReadAttachments("pribenix_BlogAttachments_GetByThreadID", associateID);
        }

        public override List<int> GetAttachmentIDsOfOwner(int ownerID)
        {
            return ReadIDs("pribenix_BlogAttachmentIDs_GetByOwnerID", ownerID);
        }

        public override List<int> GetTemporaryAttachmentIDsOfOwner(int ownerID)
        {
            return ReadIDs("pribenix_BlogAttachmentIDs_GetTemporary", ownerID);
        }

        public override void UpdateAssociateIDOfAttachment(int attachmentID, int associateID)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                // The attachment ID travels as @ID and the new thread ID as @ThreadID.
                SqlCommand command = CreateCommand(connection, "pribenix_BlogAttachment_UpdateThreadID", attachmentID);
                command.Parameters.Add("@ThreadID", SqlDbType.Int).Value = associateID;
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
