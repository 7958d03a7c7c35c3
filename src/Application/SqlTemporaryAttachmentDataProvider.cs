/*
 * Stores and reads temporary attachment records in SQL Server through stored procedures whose
 * names are prefixed with the configured database owner. Each operation creates its own connection
 * through GetSqlConnection, opens it, runs the procedure (once per ID in the batch delete) and
 * releases it in a using block. Only the owner and connection string fields are shared between
 * calls. Reads map rows with PopulateTemporaryAttachmentIReader and return null, an empty list or
 * an empty dictionary when no row comes back.
 */
#region using

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using DalroNia.Common;

#endregion


namespace DalroNia.Application
{
    public class SqlTemporaryAttachmentDataProvider : TemporaryAttachmentDataProvider
    {
        #region private member

        /// <summary>
        /// The only constructor overwrites this default with its argument, which is then prepended
        /// to each procedure name followed by a dot.
        /// </summary>
        private string databaseOwner = "dbo";
        private string connectionString = null;

        #endregion

        #region constructed functions

        public SqlTemporaryAttachmentDataProvider(string databaseOwner, string connectionString)
        {
            this.connectionString = connectionString;
            this.databaseOwner = databaseOwner;
        }

        /// <summary>
        /// Creating a SqlConnection parses the connection string without opening it, so only a
        /// malformed string is turned into PRIBENIXException here; failures when a caller later
        /// opens the connection are not wrapped.
        /// </summary>
        private SqlConnection GetSqlConnection()
        {
            try
            {
                return new SqlConnection(this.ConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionType.UseNameAsErrorMessage, "SQL Connection String is invalid.");
            }
        }

        #endregion

        #region public functions

        /// <summary>
        /// Each operation reads this when it builds its connection, so a new value takes effect on
        /// the next call.
        /// </summary>
        public string ConnectionString
        {
            get { return this.connectionString; }
            set { this.connectionString = value; }
        }

        #endregion

        #region abstract functions

        public override void CreateTemporaryAttachment(TemporaryAttachment temporaryAttachment)
        {
            using (SqlConnection conn = this.GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_TemporaryAttachment_Create", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@AttachmentID", SqlDbType.UniqueIdentifier).Value = temporaryAttachment.AttachmentID;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = temporaryAttachment.UserID;
                cmd.Parameters.Add("@ApplicationID", SqlDbType.Int).Value = temporaryAttachment.ApplicationID;
                cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = temporaryAttachment.SectionID;
                cmd.Parameters.Add("@FileName", SqlDbType.NVarChar, 512).Value = temporaryAttachment.FileName;
                cmd.Parameters.Add("@FriendlyFileName", SqlDbType.NVarChar, 512).Value = temporaryAttachment.FriendlyFileName;
                cmd.Parameters.Add("@ContentType", SqlDbType.NVarChar, 64).Value = temporaryAttachment.ContentType;
                cmd.Parameters.Add("@ContentSize", SqlDbType.Int).Value = temporaryAttachment.ContentSize;
                cmd.Parameters.Add("@Height", SqlDbType.Int).Value = temporaryAttachment.Height;
                cmd.Parameters.Add("@Width", SqlDbType.Int).Value = temporaryAttachment.Width;
                

                // Close is explicit, but the using block would also dispose the connection if
                // ExecuteNonQuery throws.
                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }

        public override void DeleteTemporaryAttachment(Guid attachmentID)
        {
            using (SqlConnection conn = this.GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_TemporaryAttachment_Delete", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@AttachmentID", SqlDbType.UniqueIdentifier).Value = attachmentID;

                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// One command and one open connection are reused, with only the parameter value changing,
        /// so N IDs cost N procedure calls. No transaction wraps them, so a failure partway leaves
        /// the earlier deletions in place. An empty list opens and closes the connection without
        /// running anything.
        /// </summary>
        public override void DeleteTemporaryAttachments(List<Guid> attachmentIDs)
        {
            using (SqlConnection conn = this.GetSqlConnection())
            {
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_TemporaryAttachment_Delete", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@AttachmentID", SqlDbType.UniqueIdentifier);

                conn.Open();
                foreach (Guid attachmentID in attachmentIDs)
                {
                    cmd.Parameters["@AttachmentID"].Value = attachmentID;
                    cmd.ExecuteNonQuery();
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Only the first row is read, and null is returned when the procedure yields no row.
        /// </summary>
        public override TemporaryAttachment GetTemporaryAttachment(Guid attachmentID)
        {
            using (SqlConnection conn = this.GetSqlConnection())
            {
                TemporaryAttachment temporaryAttachment = null;

                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_TemporaryAttachment_Get", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@AttachmentID", SqlDbType.UniqueIdentifier).Value = attachmentID;

                conn.Open();
                // CloseConnection closes the connection when the reader closes, so the later
                // conn.Close does nothing further.
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (reader.Read())
                    {
                        temporaryAttachment = PopulateTemporaryAttachmentIReader(reader);
                    }
                    reader.Close();
                }
                conn.Close();
                return temporaryAttachment;
            }
        }

        /// <summary>
        /// Returns a new list on every call, which is empty rather than null when no rows match.
        /// </summary>
        public override List<TemporaryAttachment> GetTemporaryAttachments(int userID, int applicationID, int sectionID)
        {
            using (SqlConnection conn = this.GetSqlConnection())
            {
                List<TemporaryAttachment> temporaryAttachments = new List<TemporaryAttachment>();

                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_TemporaryAttachments_Get", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                cmd.Parameters.Add("@ApplicationID", SqlDbType.Int).Value = applicationID;
                cmd.Parameters.Add("@SectionID", SqlDbType.Int).Value = sectionID;

                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        temporaryAttachments.Add(PopulateTemporaryAttachmentIReader(reader));
                    }
                    reader.Close();
                }
                conn.Close();
                return temporaryAttachments;
            }
        }

        public override Dictionary<Guid,TemporaryAttachment> GetTemporaryAttachmentsBeforeDays(int days)
        {
            using (SqlConnection conn = this.GetSqlConnection())
            {
                Dictionary<Guid, TemporaryAttachment> temporaryAttachments = new Dictionary<Guid, TemporaryAttachment>();
                SqlCommand cmd = new SqlCommand(databaseOwner + ".pribenix_TemporaryAttachments_GetBeforeDays", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@Days", SqlDbType.Int).Value = days;

                conn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (reader.Read())
                    {
                        temporaryAttachments.Add(new Guid(Convert.ToString(reader["AttachmentID"])), PopulateTemporaryAttachmentIReader(reader));
                    }
                    reader.Close();
                }
                conn.Close();
                return temporaryAttachments;
            }
        }

        #endregion

    }
}
