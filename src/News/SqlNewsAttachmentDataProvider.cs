/*
 * Stores news attachments through SQL Server stored procedures, each name prefixed by the
 * configured database owner. Every method builds its own connection from one of two connection
 * strings, runs one procedure and closes the connection. Writes use the writable string, as does
 * the temporary-attachment lookup; GetAttachment and GetAttachmentsByAssociateID use the read-only
 * string. The three constructor strings are the only state. An attachment's AssociateID is sent as
 * the thread and its OwnerID as the section. Lookups return one Attachment built by
 * PopulateNewsAttachmentFromIDataReader, or lists of integer IDs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using DalroNia.Common;
using DalroNia.Application;
using DalroNia.Configuration;


namespace DalroNia.News
{	
	public class SqlNewsAttachmentDataProvider : NewsAttachmentDataProvider
	{
		/// <summary>
		/// Prepended to every procedure name. The constructor always overwrites the "dbo" default,
		/// even with null.
		/// </summary>
		private string databaseOwner = "dbo";
		private string writableConnectionString = null;
        private string readOnlyConnectionString = null;

		public SqlNewsAttachmentDataProvider( string databaseOwner, string writableConnectionString, string readOnlyConnectionString )
		{
			this.databaseOwner = databaseOwner;
			this.writableConnectionString = writableConnectionString;
            this.readOnlyConnectionString = readOnlyConnectionString;
        }

        /// <summary>
        /// Builds the connection but does not open it. Callers open it just before executing and
        /// dispose of it through their using block.
        /// </summary>
        private SqlConnection GetWritableConnection()
        {
            try
            {
                return new SqlConnection( writableConnectionString );
            }
            catch
            {
                // Any exception from the SqlConnection constructor is replaced by a
                // PRIBENIXException of the DataProvider type.
                throw new PRIBENIXException( ExceptionTypes.Instance().DataProvider(), String.Format( "SQL Connection String {0} is invalid.", writableConnectionString ) );
            }
        }

        private SqlConnection GetReadOnlyConnection()
        {
            try
            {
                return new SqlConnection( readOnlyConnectionString );
            }
            catch
            {
                throw new PRIBENIXException( ExceptionTypes.Instance().DataProvider(), String.Format( "SQL Connection String {0} is invalid.", readOnlyConnectionString ) );
            }
        }

        /// <summary>
        /// Inserts the row, then writes the generated ID and a creation time back onto the same
        /// object, so callers read AttachmentID from it after the call.
        /// </summary>
        public override void CreateAttachment( Attachment attachment )
        {
            using ( SqlConnection connection = GetWritableConnection() )
            {
                SqlCommand cmd = new SqlCommand( databaseOwner + ".pribenix_NewsAttachment_Create", connection );
                cmd.CommandType = CommandType.StoredProcedure;
                
                // This output parameter is filled by the procedure and read only after
                // ExecuteNonQuery.
                cmd.Parameters.Add( "@AttachmentID", SqlDbType.Int ).Direction = ParameterDirection.Output;
                cmd.Parameters.Add( "@ThreadID", SqlDbType.Int ).Value = attachment.AssociateID;
                cmd.Parameters.Add( "@SectionID", SqlDbType.Int ).Value = attachment.OwnerID;
                cmd.Parameters.Add( "@UserID", SqlDbType.Int ).Value = attachment.UserID;
                // FileName and FriendlyFileName are sized to 512 characters and ContentType to 64.
                cmd.Parameters.Add( "@FileName", SqlDbType.NVarChar, 512 ).Value = attachment.FileName;
                cmd.Parameters.Add( "@FriendlyFileName", SqlDbType.NVarChar, 512 ).Value = attachment.FriendlyFileName;
                cmd.Parameters.Add( "@ContentType", SqlDbType.NVarChar, 64 ).Value = attachment.ContentType;
                cmd.Parameters.Add( "@ContentSize", SqlDbType.Int ).Value = attachment.ContentSize;
                cmd.Parameters.Add( "@Height", SqlDbType.Int ).Value = attachment.Height;
                cmd.Parameters.Add( "@Width", SqlDbType.Int ).Value = attachment.Width;
                cmd.Parameters.Add( "@IsRemote", SqlDbType.Bit ).Value = attachment.IsRemote;

                connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                connection.Close();

                // The direct cast requires the procedure to set a non-null int here, or an
                // InvalidCastException is thrown.
                attachment.AttachmentID = (int)cmd.Parameters["@AttachmentID"].Value;
                // Taken from this process's local clock, not read back from the database row.
                attachment.DateCreated = DateTime.Now;
            }
        }

        /// <summary>
        /// The affected-row count is discarded, so an unknown attachmentID raises no error here.
        /// </summary>
        public override void DeleteAttachment( int attachmentID )
        {
            using ( SqlConnection connection = GetWritableConnection() )
            {
                SqlCommand cmd = new SqlCommand( databaseOwner + ".pribenix_NewsAttachment_Delete", connection );
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add( "@AttachmentID", SqlDbType.Int ).Value = attachmentID;

                connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                connection.Close();
            }
        }

        public override void DeleteAttachmentsByAssociateID( int associateID )
        {
            using ( SqlConnection connection = GetWritableConnection() )
            {
                SqlCommand cmd = new SqlCommand( databaseOwner + ".pribenix_NewsAttachments_DeleteByThreadID", connection );
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add( "@ThreadID", SqlDbType.Int ).Value = associateID;

                connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                connection.Close();
            }
        }

        /// <summary>
        /// Deletes a section's attachments and returns the ThreadID column of each row the
        /// procedure yields, or an empty list if it yields none.
        /// </summary>
        public override List<int> DeleteAttachmentsByOwnerID( int ownerID )
        {
            using ( SqlConnection connection = GetWritableConnection() )
            {
                SqlCommand cmd = new SqlCommand( databaseOwner + ".pribenix_NewsAttachments_DeleteBySectionID", connection );
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add( "@SectionID", SqlDbType.Int ).Value = ownerID;

                List<int> ret = new List<int>();
                connection.Open();
                // CloseConnection closes the connection together with the reader, so the later
                // Close calls have nothing left to close.
                using ( SqlDataReader dr = cmd.ExecuteReader( CommandBehavior.CloseConnection ) )
                {
                    while ( dr.Read() )
                    {
                        // This direct cast needs a non-null int column, unlike the Convert.ToInt32
                        // reads elsewhere.
                        ret.Add( (int)dr["ThreadID"] );
                    }
                    dr.Close();
                }
                cmd.Dispose();
                connection.Close();

                return ret;
            }
        }

        /// <summary>
        /// Only the first row is read, and null is returned when the procedure yields no row.
        /// </summary>
        public override Attachment GetAttachment( int attachmentID )
        {
            using ( SqlConnection connection = GetReadOnlyConnection() )
            {
                SqlCommand cmd = new SqlCommand( databaseOwner + ".pribenix_NewsAttachment_Get", connection );
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add( "@AttachmentID", SqlDbType.Int ).Value = attachmentID;

                Attachment ret = null;
                connection.Open();
                using ( SqlDataReader dr = cmd.ExecuteReader( CommandBehavior.CloseConnection ) )
                {
                    if ( dr.Read() )
                        ret = PopulateNewsAttachmentFromIDataReader( dr );
                    dr.Close();
                }
                cmd.Dispose();
                connection.Close();

                return ret;
            }
        }

        public override List<int> GetAttachmentsByAssociateID( int associateID )
        {
            using ( SqlConnection connection = GetReadOnlyConnection() )
            {
                SqlCommand cmd = new SqlCommand( databaseOwner + ".pribenix_NewsAttachments_GetByThreadID", connection );
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add( "@ThreadID", SqlDbType.Int ).Value = associateID;

                List<int> ret = new List<int>();
                connection.Open();
                using ( SqlDataReader dr = cmd.ExecuteReader( CommandBehavior.CloseConnection ) )
                {
                    while ( dr.Read() )
                    {
                        // Convert.ToInt32 also accepts numeric column types other than int.
                        ret.Add( Convert.ToInt32( dr["AttachmentID"] ) );
                    }
                    dr.Close();
                }
                cmd.Dispose();
                connection.Close();

                return ret;
            }
        }
        
        /// <summary>
        /// Lists the attachment IDs the procedure returns for a user, optionally narrowed to an
        /// owner. Unlike the other lookups, it runs on the writable connection.
        /// </summary>
        public override List<int> GetTemporaryAttachmentIDsOfOwner( int userID, int? ownerID )
        {
            using ( SqlConnection connection = GetWritableConnection() )
            {
                SqlCommand cmd = new SqlCommand( databaseOwner + ".pribenix_NewsTemporaryAttachmentIDs_GetByUserID", connection );
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add( "@UserID", SqlDbType.Int ).Value = userID;

                // A null or non-positive ownerID is sent as SQL NULL. For example, 7 sends 7,
                // while null, 0 or -1 send NULL.
                if ( ownerID.HasValue && ownerID.Value > 0 )
                    cmd.Parameters.Add( "@OwnerID", SqlDbType.Int ).Value = ownerID.Value;
                else
                    cmd.Parameters.Add( "@OwnerID", SqlDbType.Int ).Value = DBNull.Value;


                List<int> ret = new List<int>();
                connection.Open();
                using ( SqlDataReader dr = cmd.ExecuteReader( CommandBehavior.CloseConnection ) )
                {
                    while ( dr.Read() )
                    {
                        ret.Add( Convert.ToInt32( dr["AttachmentID"] ) );
                    }
                    dr.Close();
                }
                cmd.Dispose();
                connection.Close();

                return ret;
            }
        }
        
        /// <summary>
        /// Sets the associate ID of one attachment. The row count is ignored, so a missing
        /// attachmentID goes unreported.
        /// </summary>
        public override void UpdateAssociateIDOfAttachment( int attachmentID, int associateID )
        {
            using ( SqlConnection connection = GetWritableConnection() )
            {
                SqlCommand cmd = new SqlCommand( databaseOwner + ".pribenix_NewsAttachment_UpdateAssociateID", connection );
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add( "@AttachmentID", SqlDbType.Int ).Value = attachmentID;
                cmd.Parameters.Add( "@AssociateID", SqlDbType.Int ).Value = associateID;

                connection.Open();
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                connection.Close();
            }
        }
    }
}
