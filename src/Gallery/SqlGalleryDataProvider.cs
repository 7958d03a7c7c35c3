/*
 * Stores and reads gallery data in SQL Server through stored procedures: photo sections, photos,
 * comments, tags, ratings, metadata and view counters. Each public data method gets a fresh
 * connection from GetSqlConnection, opens it just before running its command, and closes it before
 * returning. Every procedure name and every table in generated SQL is prefixed with the owner
 * schema given to the constructor. The list methods build two SQL statements as text, one
 * selecting ids under a Top limit and one counting the same rows, and pass both to a paging
 * procedure. They then read record rows, any tag rows and any total from the result sets in that
 * order. Batch updates prepare one command and run it once per id over a single open connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DalroNia.Utils;
using DalroNia.Common;
using DalroNia.Application;
using DalroNia.Configuration;
using DalroNia.Utils;
using MiroVel.ImageMetadata;
using DalroNia.Club;
namespace DalroNia.Gallery
{
    /// <summary>
    /// Provides support for Gallery data. Uses SQL Server and ADO.NET 
    /// for data access.
    /// </summary>
    public class SqlGalleryDataProvider : GalleryDataProvider
    {
        /// <summary>
        /// Schema owner joined with a dot in front of every stored procedure name and every table
        /// named in generated SQL. The constructor always replaces this default with the value it
        /// is given.
        /// </summary>
        private string databaseOwner = "dbo";
        /// <summary>
        /// Connection text used by GetSqlConnection through the ConnectionString property. Each
        /// data method builds a new connection from it, so changing it affects only calls made
        /// afterwards.
        /// </summary>
        private string connectionString = null;

        /// <summary>
        /// The public constructor takes the databaseOwner and the connectionString
        /// to allow for multiple SQL Server users (owners), as well as the ability
        /// to connect to any database on the specified physical SQL Server
        /// </summary>
        public SqlGalleryDataProvider(string databaseOwner, string connectionString)
        {
            // Neither argument is checked here. Both are stored as given and used verbatim later,
            // when connections are built and procedure and table names are formed.
            this.connectionString = connectionString;
            this.databaseOwner = databaseOwner;
        }

        // to make code more compact we have moved this to a shared method
        private SqlConnection GetSqlConnection()
        {
            // Constructing a SqlConnection parses the connection string without contacting the
            // server. A malformed string therefore fails here, while an unreachable server fails
            // later at Open, outside this catch. Any exception from the constructor is replaced by
            // the configuration exception, and the original exception is not passed on.
            try
            {
                return new SqlConnection(ConnectionString);
            }
            catch
            {
                throw new PRIBENIXException(ExceptionType.Configuration, "SQL Connection String is invalid.");
            }
        }

        #region Photo Sections

        /// <summary>
        /// Read by GetSqlConnection on every call. Setting it switches the database used by every
        /// later call on this provider instance.
        /// </summary>
        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        /// <summary>
        /// Create or update a photo section with SQL
        /// </summary>
        public override PhotoSection CreateUpdateSection(PhotoSection photoSection, DataProviderAction action)
        {
            // Sends all section fields and the serialized extended properties to the shared
            // create/update/delete procedure, and the cast action value selects which operation
            // runs. No output parameter is read back, so the object passed in is returned exactly
            // as it came.
            SqlCommand myCommand;
            using (SqlConnection myConnection = GetSqlConnection())
            {
                myCommand = new SqlCommand(databaseOwner + ".pribenix_PhotoSection_CreateUpdateDelete", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                //create the input parameter
                myCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)action;
                myCommand.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = photoSection.OwnerUserID;
                myCommand.Parameters.Add("@SectionName", SqlDbType.NVarChar, 512).Value = photoSection.SectionName;
                myCommand.Parameters.Add("@Description", SqlDbType.NVarChar, 2000).Value = photoSection.Description;
                myCommand.Parameters.Add("@IsActive", SqlDbType.Bit).Value = photoSection.IsActive;
                myCommand.Parameters.Add("@EnableSearch", SqlDbType.Bit).Value = photoSection.EnableSearch;

                // Extended properties go to the database as two NText parameters, one holding the
                // property names and one the values. Both come from the same SerializerData
                // instance, so they describe the same set of properties, and NText keeps them free
                // of the length limits on the NVarChar parameters above.
                SerializerData serializerData = photoSection.GetSerializerData();
                myCommand.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = serializerData.Keys;
                myCommand.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = serializerData.Values;
                
                // The connection is held open only for the single ExecuteNonQuery round trip. The
                // explicit Close is followed by Dispose at the end of the using block, and closing
                // an already closed ADO.NET connection has no effect.
                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();

                return photoSection;
            }
        }

        /// <summary>
        /// Removes a section through the same procedure CreateUpdateSection uses. Only the Delete
        /// action and the owner id are sent, and the remaining section parameters are left out of
        /// this call.
        /// </summary>
        public override void DeleteSection(int ownerUserID)
        {
            SqlCommand myCommand;
            using (SqlConnection myConnection = GetSqlConnection())
            {
                myCommand = new SqlCommand(databaseOwner + ".pribenix_PhotoSection_CreateUpdateDelete", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                //create the input parameter
                myCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Delete;
                myCommand.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = ownerUserID;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }

        /// <summary>
        /// Gets an photoSection object from the data store based on the ownerUserID specified.
        /// </summary>
        public override PhotoSection GetSection(int ownerUserID)
        {
            // Returns the section stored for one owner. Only the first row returned is used, and
            // null comes back when there is no row.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_PhotoSection_Get", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //create the input parameter
                myCommand.Parameters.Add("@OwnerUserID", SqlDbType.NVarChar, 256).Value = ownerUserID;

                PhotoSection photoSection = null;

                myConnection.Open();
                // With CloseConnection the connection closes together with the reader. The later
                // myConnection.Close then finds the connection already closed and does nothing.
                using (SqlDataReader idr = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (idr.Read())
                        photoSection = PopulatePhotoSectionFromIDataReader(idr);
                    idr.Close();
                }
                myConnection.Close();

                return photoSection;
            }
        }

        /// <summary>
        /// Returns one page of sections. It generates a filtered, sorted query for section owner
        /// ids and a count query over the same filters, and passes both to the paging procedure.
        /// The result records the requested page index, the page size and the total.
        /// </summary>
        public override PagingDataSet<PhotoSection> GetSections(PhotoSectionQuery query)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_PhotoSections_Get", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                // Stays true only for paged queries. An unpaged query skips the count result set
                // and takes its total from the number of rows actually read.
                bool returnRecordCount = true;
                // Both statements start by setting the READ UNCOMMITTED isolation level. In SQL
                // Server this lets the count and the select run without waiting on row locks, and
                // they may then see changes not yet committed.
                StringBuilder sbSqlCount = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");
                StringBuilder sbSqlPopulate = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");

                // Sets the Top limit. An unpaged query takes the first PageSize rows. A paged
                // query with MaxRecords caps the rows at that number. Otherwise it selects
                // PageSize * PageIndex rows, which reaches the end of the requested page: PageSize
                // 20 and PageIndex 3 give Top 60, rows 1 to 60, and page 3 is rows 41 to 60.
                if (!query.EnablePaging)
                {
                    sbSqlPopulate.AppendFormat(" Top {0} ", query.PageSize);
                    returnRecordCount = false;
                }
                else
                {
                    if (query.MaxRecords > 0)
                        sbSqlPopulate.AppendFormat(" Top {0} ", query.MaxRecords);
                    else
                        sbSqlPopulate.AppendFormat(" Top {0} ", query.PageSize * query.PageIndex);
                }
                // The count and populate statements share one FROM and one WHERE clause, so the
                // total describes the same rows that are paged through. Only the populate
                // statement gets the Top limit and the ORDER BY.
                sbSqlCount.Append(" count(S.OwnerUserID) ");
                sbSqlPopulate.Append(" S.OwnerUserID ");

                StringBuilder sbSqlFrom = new StringBuilder();
                sbSqlFrom.AppendFormat(" FROM {0}.pribenix_PhotoSections S ", databaseOwner);

                // Starting from "1=1" lets each optional filter be appended with a leading "and",
                // whichever filters come before it or are left out.
                StringBuilder sbWhereClause = new StringBuilder(" WHERE 1=1 ");
                StringBuilder sbOrderBy = new StringBuilder(" ORDER BY ");

                // Leaves out sections whose stored PhotoCount is zero or less.
                if (query.OnlyShowHasContent)
                    sbWhereClause.Append(" and S.PhotoCount>0 ");
                // The status is written into the SQL text as its integer value. With no status
                // given, active and inactive sections are both included.
                if (query.ActiveStatus.HasValue)
                    sbWhereClause.AppendFormat(" and S.IsActive = {0} ", (int)query.ActiveStatus.Value);


                // Picks the sort column. Any SortBy value without its own case sorts by creation
                // date, the same as CreateDate.
                switch (query.SortBy)
                {
                    case SortGalleriesBy.CreateDate:
                        sbOrderBy.Append(" S.DateCreated ");
                        break;
                    case SortGalleriesBy.Points:
                        sbOrderBy.Append(" S.Points ");
                        break;
                    case SortGalleriesBy.PictureCount:
                        sbOrderBy.Append(" S.PhotoCount ");
                        break;
                    case SortGalleriesBy.CommentCount:
                        sbOrderBy.Append(" S.CommentCount ");
                        break;
                    case SortGalleriesBy.WeekHitTimes:
                        sbOrderBy.Append(" S.WeekHitTimes ");
                        break;
                    case SortGalleriesBy.HitTimes:
                        sbOrderBy.Append(" S.HitTimes ");
                        break;
                    default:
                        sbOrderBy.Append(" S.DateCreated ");
                        break;
                }
                // Ascending order is the default. " desc " is appended only when Descending is
                // requested.
                if (query.SortOrder == DalroNia.Common.SortOrder.Descending)
                    sbOrderBy.Append(" desc ");


                // The count statement becomes select count, FROM and WHERE. The populate statement
                // becomes select Top and the id column, then FROM, WHERE and ORDER BY.
                sbSqlCount.Append(sbSqlFrom.ToString());
                sbSqlCount.Append(sbWhereClause.ToString());

                sbSqlPopulate.Append(sbSqlFrom.ToString());
                sbSqlPopulate.Append(sbWhereClause.ToString());
                sbSqlPopulate.Append(sbOrderBy.ToString());

                // The generated statements are sent as NText parameter values, not as the command
                // text. The stored procedure named above is what runs them.
                myCommand.Parameters.Add("@sqlCount", SqlDbType.NText).Value = sbSqlCount.ToString();
                myCommand.Parameters.Add("@returnRecordCount", SqlDbType.Bit).Value = returnRecordCount;
                myCommand.Parameters.Add("@SqlPopulate", SqlDbType.NText).Value = sbSqlPopulate.ToString();

                // The query's page index is one-based and is sent zero-based, so PageIndex 1 is
                // sent as 0. A PageIndex of 0 would send -1, and on a paged query without
                // MaxRecords it also produces "Top 0".
                myCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex - 1;
                myCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.PageSize;

                PagingDataSet<PhotoSection> photoSections = new PagingDataSet<PhotoSection>();
                myConnection.Open();
                // Result sets are read in order. Section rows come first. Then, only when a count
                // was requested, a set with the total in its first column follows. If that second
                // set is missing or has no row, TotalRecords is not assigned here.
                using (SqlDataReader idr = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (idr.Read())
                        photoSections.Records.Add(PopulatePhotoSectionFromIDataReader(idr));

                    if (returnRecordCount)
                    {
                        if (idr.NextResult() && idr.Read())
                            photoSections.TotalRecords = Convert.ToInt32(idr[0]);
                        // Clamps the total so paging never reaches past the Top limit. For
                        // example, 350 matching sections with MaxRecords 100 reports a total of
                        // 100.
                        if (query.MaxRecords > 0 && photoSections.TotalRecords > query.MaxRecords)
                            photoSections.TotalRecords = query.MaxRecords;
                    }
                    else
                        photoSections.TotalRecords = photoSections.Records.Count;
                    idr.Close();
                }
                // The command is disposed explicitly here, and the using block disposes the
                // connection.
                myCommand.Dispose();
                myConnection.Close();

                // The result records the one-based page index from the query, not the zero-based
                // value sent to the procedure.
                photoSections.PageIndex = query.PageIndex;
                photoSections.PageSize = query.PageSize;
                return photoSections;
            }
        }
        #endregion

        #region Photos
        /// <summary>
        /// Create photo with sql.
        /// </summary>
        public override void CreatePhoto(Photo photo)
        {
            // Inserts a photo through the create/update procedure with the Create action. The new
            // id comes back in the @ThreadID output parameter and is copied into photo.ThreadID.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_Photo_CreateUpdate", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //create the input parameter
                myCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Create;
                // This provider always asks the procedure to update section statistics, both on
                // create and on update.
                myCommand.Parameters.Add("@UpdateSectionStatistics", SqlDbType.Bit).Value = true;
                // Declared as output only, with no value sent. It is read after ExecuteNonQuery
                // has completed.
                myCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Direction = ParameterDirection.Output;

                myCommand.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = photo.OwnerUserID;
                myCommand.Parameters.Add("@UserCategoryID", SqlDbType.Int).Value = photo.UserCategoryID;
                myCommand.Parameters.Add("@SiteCategoryID", SqlDbType.Int).Value = photo.SiteCategoryID;
                myCommand.Parameters.Add("@Author", SqlDbType.NVarChar, 256).Value = photo.Author;
                myCommand.Parameters.Add("@IsPublic", SqlDbType.Bit).Value = photo.IsPublic;
                myCommand.Parameters.Add("@Password", SqlDbType.NVarChar, 64).Value = photo.Password;
                myCommand.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)photo.AuditingStatus;
                myCommand.Parameters.Add("@IsLocked", SqlDbType.Bit).Value = photo.IsLocked;
                myCommand.Parameters.Add("@IsEssential", SqlDbType.Bit).Value = photo.IsEssential;
                myCommand.Parameters.Add("@SpecialOrder", SqlDbType.Int).Value = photo.SpecialOrder;
                // StickyDate passes through ValueHelper.GetSafeSqlDateTime before it is bound to
                // the DateTime parameter. UpdatePhoto converts it the same way.
                myCommand.Parameters.Add("@StickyDate", SqlDbType.DateTime).Value = ValueHelper.GetSafeSqlDateTime(photo.StickyDate);

                myCommand.Parameters.Add("@Subject", SqlDbType.NVarChar, 512).Value = photo.Subject;
                myCommand.Parameters.Add("@Body", SqlDbType.NText).Value = photo.Body;

                myCommand.Parameters.Add("@ContentType", SqlDbType.NVarChar, 64).Value = photo.ContentType;
                // The photo's ImageSize is what the procedure receives as @ContentSize.
                myCommand.Parameters.Add("@ContentSize", SqlDbType.Int).Value = photo.ImageSize;
                myCommand.Parameters.Add("@Height", SqlDbType.Int).Value = photo.Height;
                myCommand.Parameters.Add("@Width", SqlDbType.Int).Value = photo.Width;
                myCommand.Parameters.Add("@FileName", SqlDbType.NVarChar, 512).Value = photo.FileName;
                
                myCommand.Parameters.Add("@UserHostAddress", SqlDbType.NVarChar, 64).Value = photo.UserHostAddress;

                // Extended properties are taken from the photo in the same names-and-values form
                // used for sections and comments.
                SerializerData serializerData = photo.GetSerializerData();
                myCommand.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = serializerData.Keys;
                myCommand.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = serializerData.Values;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();

                // Output parameter values stay on the command after the connection closes, so
                // reading them here still works. If the procedure leaves @ThreadID as DBNull,
                // Convert.ToInt32 throws. CreateComment wraps the same step in a try block, but
                // this method does not.
                photo.ThreadID = Convert.ToInt32(myCommand.Parameters["@ThreadID"].Value);
            }
        }

        /// <summary>
        /// Update photo with sql.
        /// </summary>
        public override void UpdatePhoto(Photo photo)
        {
            // Updates a photo through the same procedure with the Update action. @ThreadID is sent
            // as an input here and selects the row. Every field is sent again, so each column
            // receives whatever value the object holds at the time of the call.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_Photo_CreateUpdate", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //create the input parameter
                myCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Update;
                myCommand.Parameters.Add("@UpdateSectionStatistics", SqlDbType.Bit).Value = true;
                myCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = photo.ThreadID;

                myCommand.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = photo.OwnerUserID;
                myCommand.Parameters.Add("@UserCategoryID", SqlDbType.Int).Value = photo.UserCategoryID;
                myCommand.Parameters.Add("@SiteCategoryID", SqlDbType.Int).Value = photo.SiteCategoryID;
                myCommand.Parameters.Add("@Author", SqlDbType.NVarChar, 256).Value = photo.Author;
                myCommand.Parameters.Add("@IsPublic", SqlDbType.Bit).Value = photo.IsPublic;
                myCommand.Parameters.Add("@Password", SqlDbType.NVarChar, 64).Value = photo.Password;
                myCommand.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)photo.AuditingStatus;
                myCommand.Parameters.Add("@IsLocked", SqlDbType.Bit).Value = photo.IsLocked;
                myCommand.Parameters.Add("@IsEssential", SqlDbType.Bit).Value = photo.IsEssential;
                myCommand.Parameters.Add("@SpecialOrder", SqlDbType.Int).Value = photo.SpecialOrder;
                myCommand.Parameters.Add("@StickyDate", SqlDbType.DateTime).Value = ValueHelper.GetSafeSqlDateTime(photo.StickyDate);

                myCommand.Parameters.Add("@Subject", SqlDbType.NVarChar, 512).Value = photo.Subject;
                myCommand.Parameters.Add("@Body", SqlDbType.NText).Value = photo.Body;

                myCommand.Parameters.Add("@ContentType", SqlDbType.NVarChar, 64).Value = photo.ContentType;
                myCommand.Parameters.Add("@ContentSize", SqlDbType.Int).Value = photo.ImageSize;
                myCommand.Parameters.Add("@Height", SqlDbType.Int).Value = photo.Height;
                myCommand.Parameters.Add("@Width", SqlDbType.Int).Value = photo.Width;
                myCommand.Parameters.Add("@FileName", SqlDbType.NVarChar, 512).Value = photo.FileName;

                myCommand.Parameters.Add("@UserHostAddress", SqlDbType.NVarChar, 64).Value = photo.UserHostAddress;

                SerializerData serializerData = photo.GetSerializerData();
                myCommand.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = serializerData.Keys;
                myCommand.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = serializerData.Values;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }

        /// <summary>
        /// Delete photo with sql.
        /// </summary>
        public override void DeletePhoto(int threadID)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                // Deletes a single photo by its thread id with one procedure call.
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_Photo_Delete", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //create the input parameter
                myCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }



        /// <summary>
        /// Updates auditing status for a set of photos.
        /// </summary>
        public override void UpdateThreadAuditingStatus(List<int> threadIDs, AuditingStatuses auditingStatus)
        {
            // Prepares the command once and runs it once per id, changing only @ThreadID between
            // runs, all over one open connection. The calls run outside any transaction, so a
            // failure partway leaves earlier ids updated and later ones unchanged. An empty list
            // opens and closes the connection without executing anything.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_Photo_UpdateAuditingStatus", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //create the input parameter
                myCommand.Parameters.Add("@ThreadID", SqlDbType.Int);
                // Added without a value. Each loop iteration fills @ThreadID before the command
                // runs.
                myCommand.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)auditingStatus;

                myConnection.Open();
                foreach (int threadID in threadIDs)
                {
                    myCommand.Parameters["@ThreadID"].Value = threadID;
                    myCommand.ExecuteNonQuery();
                }
                myConnection.Close();
            }
        }

        /// <summary>
        /// Updates site category for a set of photos.
        /// </summary>
        public override void UpdatePhotosSiteCategory(List<int> threadIDs, int siteCategoryID)
        {
            // Moves each listed photo to one site category, using the same one-command,
            // one-call-per-id pattern as the auditing status update.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_Photo_UpdateSiteCategory", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //create the input parameter
                myCommand.Parameters.Add("@ThreadID", SqlDbType.Int);
                myCommand.Parameters.Add("@SiteCategoryID", SqlDbType.Int).Value = siteCategoryID;

                myConnection.Open();
                foreach (int threadID in threadIDs)
                {
                    myCommand.Parameters["@ThreadID"].Value = threadID;
                    myCommand.ExecuteNonQuery();
                }
                myConnection.Close();
            }
        }

        /// <summary>
        /// Gets an photo object from the data store based on the ThreadID. 
        /// </summary>
        public override Photo GetPhoto(int threadID, bool isPublicFilter, bool includeTags)
        {
            // Reads one photo with the public and tag options passed through to the procedure.
            // Null is returned when the first result set has no row.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_Photo_Get", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //create the input parameter
                myCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;
                myCommand.Parameters.Add("@IsPublicFilter", SqlDbType.Bit).Value = isPublicFilter;
                myCommand.Parameters.Add("@IncludeTags", SqlDbType.Bit).Value = includeTags;

                Photo photo = null;

                myConnection.Open();
                using (SqlDataReader idr = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Tags are read only after a photo row was found. When includeTags is set and
                    // a second result set exists, every row in it becomes one of this photo's
                    // tags. If that set is absent, UserTags is left as the populate step set it.
                    if (idr.Read())
                    {
                        photo = PopulatePhotoFromIDataReader(idr);
                        if (includeTags && idr.NextResult())
                        {
                            photo.UserTags = new List<UserTag>();
                            while (idr.Read())
                            {
                                photo.UserTags.Add(UserTagDataProvider.PopulateUserTagFromIDataReader(idr));
                            }
                        }
                    }
                    idr.Close();
                }
                myConnection.Close();

                return photo;
            }
        }
    
        /// <summary>
        /// Returns ThreadCount
        /// </summary>
        public override int GetPreviousThreadCount(PhotoQuery query, int threadID)
        {
            // Counts the photos that match the query's filters and have a ThreadID greater than
            // the given one. It runs one count statement through the procedure, with no paging.
            // Unlike GetPhotos, it applies no FilterKey or SubjectKeywords filter.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_GetPreviousThreadCount_Get", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;


                StringBuilder sbSqlCount = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");


                // CanCount		
                sbSqlCount.Append(" count(T.ThreadID) ");

                StringBuilder sbForms = new StringBuilder();
                sbForms.AppendFormat(" from {0}.pribenix_Photos T  ", databaseOwner);

                StringBuilder sbWhereClause = new StringBuilder(" WHERE 1=1 ");
                StringBuilder sbOrderBy = new StringBuilder(" ORDER BY ");

                // A tag name adds joins from photos through the tag link table to the tag table.
                // The comparison is then made against the tag's name.
                if (!string.IsNullOrEmpty(query.TagName))
                {
                    sbForms.AppendFormat(" join {0}.pribenix_PhotosInUserTags Item on Item.ItemID = T.ThreadID inner join {0}.pribenix_PhotoUserTags Tag on Item.TagID = Tag.TagID ", databaseOwner);
                    // EscapeSqlString doubles single quotes so the name stays inside the quoted
                    // literal. For example, it's becomes it''s.
                    sbWhereClause.AppendFormat("  and Tag.TagName = '{0}'  ", EscapeSqlString(query.TagName));
                }

                if (query.OwnerUserID > 0)
                    sbWhereClause.AppendFormat(" and T.OwnerUserID = {0} ", query.OwnerUserID);
                if (query.OnlyPublic)
                    sbWhereClause.AppendFormat(" and T.IsPublic = 1 ");
                // This method compares against fixed status numbers for each display option.
                // Passed is = 10, PassedOrPendingApproval is > 10, PendingApproval is = 20,
                // PendingApprovalOrReject is > 20, Rejected is = 30, and Recycled is = 40. Any
                // other option adds no status filter.
                if (query.AuditingStatusForDisplay.HasValue)
                {
                    switch (query.AuditingStatusForDisplay.Value)
                    {
                        case AuditingStatusesForDisplay.Passed:
                            sbWhereClause.AppendFormat(" and T.AuditingStatus = 10  ");
                            break;
                        case AuditingStatusesForDisplay.PassedOrPendingApproval:
                            sbWhereClause.AppendFormat(" and T.AuditingStatus > 10  ");
                            break;
                        case AuditingStatusesForDisplay.PendingApproval:
                            sbWhereClause.AppendFormat(" and T.AuditingStatus = 20  ");
                            break;
                        case AuditingStatusesForDisplay.PendingApprovalOrReject:
                            sbWhereClause.AppendFormat(" and T.AuditingStatus > 20  ");
                            break;
                        case AuditingStatusesForDisplay.Rejected:
                            sbWhereClause.AppendFormat(" and T.AuditingStatus = 30  ");
                            break;
                        case AuditingStatusesForDisplay.Recycled:
                            sbWhereClause.AppendFormat(" and T.AuditingStatus = 40  ");
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // When no display status is given, this count filters to status 40, the same
                    // value its Recycled case uses. GetPhotos adds no status filter in that
                    // situation.
                    sbWhereClause.AppendFormat(" and T.AuditingStatus = 40  ");
                }
                // With descendants included, the category id and all its child ids are joined with
                // commas. For example, category 5 with children 8 and 9 gives "in (5,8,9)", and a
                // category with no children gives "in (5)". Without descendants, only an exact
                // match is used.
                if (query.SiteCategoryID > 0)
                {
                    if (query.IncludeSiteCategoryDescendant)
                    {
                        // Child categories are looked up in the site category list of the gallery
                        // application.
                        List<SiteCategory> siteCategories = SiteCategories.Instance(ApplicationIDs.Instance().Gallery()).GetAllChilds(query.SiteCategoryID);
                        StringBuilder IDs = new StringBuilder();
                        IDs.Append(query.SiteCategoryID);
                        if (siteCategories != null && siteCategories.Count > 0)
                        {
                            foreach (SiteCategory siteCategory in siteCategories)
                            {
                                IDs.AppendFormat(",{0}", siteCategory.CategoryID);
                            }
                        }
                        sbWhereClause.AppendFormat(" and T.SiteCategoryID in ({0}) ", IDs.ToString());
                    }
                    else
                        sbWhereClause.AppendFormat(" and  T.SiteCategoryID={0} ", query.SiteCategoryID);
                }
                if (query.UserCategoryID > 0)
                    sbWhereClause.AppendFormat(" and T.UserCategoryID = {0} ", query.UserCategoryID);

                // Uses a strict comparison, so the photo with the given id is never counted. With
                // threadID 100 and matching ids 98, 101 and 105, the result is 2.
                sbWhereClause.AppendFormat(" and T.ThreadID > {0}  ", threadID);

                // count
                sbSqlCount.Append(sbForms.ToString());
                sbSqlCount.Append(sbWhereClause.ToString());
                myCommand.Parameters.Add("@sqlCount", SqlDbType.NText).Value = sbSqlCount.ToString();

                int totalRecords = 0;

                myConnection.Open();
                // Reads the first column of the first row as the count, and returns 0 when no row
                // comes back.
                using (SqlDataReader idr = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (idr.Read())
                        totalRecords = Convert.ToInt32(idr[0]);
                    idr.Close();
                }
                myConnection.Close();

                return totalRecords;
            }
        }

        /// <summary>
        /// Returns PhotoCollection
        /// </summary>
        public override PagingDataSet<Photo> GetPhotos(PhotoQuery query)
        {
            // Returns one page of photos using the same two-statement scheme as GetSections, plus
            // optional tags for each photo. The query's filters become WHERE terms, and the sort
            // option becomes the ORDER BY. The Top limit and the total follow the same rules as in
            // GetSections.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_Photos_Get", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                bool returnRecordCount = true;
                StringBuilder sbSqlCount = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");
                StringBuilder sbSqlPopulate = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");

                // Same Top rules as GetSections. For example, PageSize 12 and PageIndex 2 on a
                // paged query without MaxRecords give "Top 24".
                if (!query.EnablePaging)
                {
                    sbSqlPopulate.AppendFormat(" Top {0} ", query.PageSize);
                    returnRecordCount = false;
                }
                else
                {
                    if (query.MaxRecords > 0)
                    {
                        sbSqlPopulate.AppendFormat(" Top {0} ", query.MaxRecords);
                    }
                    else
                    {
                        sbSqlPopulate.AppendFormat(" Top {0} ", query.PageSize * query.PageIndex);
                    }
                }


                // CanCount		
                sbSqlCount.Append(" count(T.ThreadID) ");

                // CanPopulate
                sbSqlPopulate.Append(" T.ThreadID ");



                StringBuilder sbForms = new StringBuilder();
                sbForms.AppendFormat(" from {0}.pribenix_Photos T  ", databaseOwner);

                StringBuilder sbWhereClause = new StringBuilder(" WHERE 1=1 ");
                StringBuilder sbOrderBy = new StringBuilder(" ORDER BY ");

                // Filtering by tag name joins photos to the tag link table and the tag table, and
                // compares the escaped, quoted name.
                if (!string.IsNullOrEmpty(query.TagName))
                {
                    sbForms.AppendFormat(" join {0}.pribenix_PhotosInUserTags Item on Item.ItemID = T.ThreadID inner join {0}.pribenix_PhotoUserTags Tag on Item.TagID = Tag.TagID ", databaseOwner);
                    sbWhereClause.AppendFormat("  and Tag.TagName = '{0}'  ", EscapeSqlString(query.TagName));
                }

                // The display status is compared using its enum integer value. The single statuses
                // use equality, and the two combined options use greater-than against their own
                // value. No status filter is added when none is given.
                if (query.AuditingStatusForDisplay.HasValue)
                {
                    switch (query.AuditingStatusForDisplay.Value)
                    {
                        case AuditingStatusesForDisplay.Passed:
                        case AuditingStatusesForDisplay.PendingApproval:
                        case AuditingStatusesForDisplay.Rejected:
                        case AuditingStatusesForDisplay.Recycled:
                            sbWhereClause.AppendFormat(" and T.AuditingStatus ={0} ", (int)query.AuditingStatusForDisplay.Value);
                            break;
                        case AuditingStatusesForDisplay.PassedOrPendingApproval:
                        case AuditingStatusesForDisplay.PendingApprovalOrReject:
                            sbWhereClause.AppendFormat(" and T.AuditingStatus > {0} ", (int)query.AuditingStatusForDisplay.Value);
                            break;
                        default:
                            break;
                    }
                }

                if (query.OwnerUserID > 0)
                    sbWhereClause.AppendFormat(" and T.OwnerUserID = {0} ", query.OwnerUserID);
                if (query.OnlyPublic)
                    sbWhereClause.AppendFormat(" and T.IsPublic = 1 ");
                // FilterKey supplies an owner id list. SanitizeIDList keeps only digits, commas
                // and spaces, so "4,15" stays as it is, but "4;15" becomes "415".
                if (query.FilterKey != null && query.FilterKey.Length > 0)
                    sbWhereClause.AppendFormat(" and T.OwnerUserID in ({0}) ", SanitizeIDList(query.FilterKey));
                // The keyword is escaped and wrapped in percent signs, so LIKE matches any Subject
                // containing it. Percent or underscore characters in the keyword still act as LIKE
                // wildcards.
                if (!string.IsNullOrEmpty(query.SubjectKeywords))
                    sbWhereClause.AppendFormat(" and T.Subject like '%{0}%' ", EscapeSqlString(query.SubjectKeywords));
                if (query.SiteCategoryID > 0)
                {
                    if (query.IncludeSiteCategoryDescendant)
                    {
                        List<SiteCategory> siteCategories = SiteCategories.Instance(ApplicationIDs.Instance().Gallery()).GetAllChilds(query.SiteCategoryID);
                        StringBuilder IDs = new StringBuilder();
                        IDs.Append(query.SiteCategoryID);
                        if (siteCategories != null && siteCategories.Count > 0)
                        {
                            
                            foreach (SiteCategory siteCategory in siteCategories)
                                IDs.AppendFormat(",{0}", siteCategory.CategoryID);
                        }
                        sbWhereClause.AppendFormat(" and T.SiteCategoryID in ({0}) ", IDs.ToString());
                    }
                    else
                        sbWhereClause.AppendFormat(" and  T.SiteCategoryID={0} ", query.SiteCategoryID);
                }
                if (query.UserCategoryID > 0)
                    sbWhereClause.AppendFormat(" and T.UserCategoryID = {0} ", query.UserCategoryID);

                // Picks the ORDER BY columns. StickyAndMostRecent sorts by SpecialOrder descending
                // and then by PostDate. Any unlisted option sorts by PostDate.
                string sortFieldName = string.Empty;
                switch (query.SortBy)
                {
                    case PhotoSortBy.StickyAndMostRecent:
                        sbOrderBy.Append("  T.SpecialOrder desc, T.PostDate  ");
                        break;
                    case PhotoSortBy.MostRecent:
                        sbOrderBy.Append(" T.PostDate");
                        sortFieldName = "T.PostDate";
                        break;
                    case PhotoSortBy.TotalReplies:
                        sbOrderBy.Append(" T.CommentCount ");
                        sortFieldName = "T.CommentCount";
                        break;
                    case PhotoSortBy.TotalViews:
                        sbOrderBy.Append(" T.HitTimes ");
                        sortFieldName = "T.HitTimes";
                        break;
                    case PhotoSortBy.RatingSum:
                        sbOrderBy.Append(" T.RatingSum ");
                        sortFieldName = "T.RatingSum";
                        break;

                    default:
                        sbOrderBy.Append(" T.PostDate");
                        sortFieldName = "P.PostDate";
                        break;
                }
                // " desc" is appended once at the end, so it affects only the last ORDER BY
                // column. For StickyAndMostRecent with Descending, the clause becomes
                // "T.SpecialOrder desc, T.PostDate desc".
                if (query.SortOrder == DalroNia.Common.SortOrder.Descending)
                    sbOrderBy.Append(" desc");

                sbSqlCount.Append(sbForms.ToString());
                sbSqlCount.Append(sbWhereClause.ToString());

                sbSqlPopulate.Append(sbForms.ToString());
                sbSqlPopulate.Append(sbWhereClause.ToString());
                sbSqlPopulate.Append(sbOrderBy.ToString());

                myCommand.Parameters.Add("@sqlPopulate", SqlDbType.NText).Value = sbSqlPopulate.ToString();
                myCommand.Parameters.Add("@sqlCount", SqlDbType.NText).Value = sbSqlCount.ToString();
                myCommand.Parameters.Add("@returnRecordCount", SqlDbType.Bit).Value = returnRecordCount;

                // The page index is sent zero-based, as in GetSections. The page size passes
                // through ValueHelper.GetSafeSqlInt before binding.
                myCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex - 1;
                myCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = ValueHelper.GetSafeSqlInt(query.PageSize);
                // Tells the procedure whether to return a tag result set after the photo rows.
                myCommand.Parameters.Add("@IncludeTags", SqlDbType.Bit).Value = query.IncludeTags;

                PagingDataSet<Photo> photos = new PagingDataSet<Photo>();
                myConnection.Open();
                // Result sets come in a fixed order: photo rows, then tags when IncludeTags is
                // set, then the total when a count was requested. The tag set must be consumed
                // first so that the next NextResult reaches the count.
                using (SqlDataReader idr = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (idr.Read())
                    {
                        photos.Records.Add(PopulatePhotoFromIDataReader(idr));
                    }

                    if (query.IncludeTags && idr.NextResult())
                    {
                        // Every loaded photo gets an empty tag list before matching starts. Photos
                        // without tags therefore end up with an empty list, not an unset one.
                        foreach (Photo item in photos.Records)
                        {
                            if (item != null)
                                item.UserTags = new List<UserTag>();
                        }
                        // Each tag row is matched to a loaded photo by ThreadID with a linear
                        // scan, and the first match receives the tag. Rows whose ThreadID is not
                        // among the loaded photos are skipped. The cost grows with tag rows times
                        // photos.
                        while (idr.Read())
                        {
                            int itemID = Convert.ToInt32(idr["ThreadID"]);
                            foreach (Photo item in photos.Records)
                            {
                                if (item.ThreadID == itemID)
                                {
                                    item.UserTags.Add(UserTagDataProvider.PopulateUserTagFromIDataReader(idr, true));
                                    break;
                                }
                            }
                        }
                    }
                    // The total is read and clamped to MaxRecords as in GetSections. Unpaged
                    // queries use the number of photo rows read.
                    if (returnRecordCount)
                    {
                        if (idr.NextResult() && idr.Read())
                            photos.TotalRecords = Convert.ToInt32(idr[0]);
                        if (query.MaxRecords > 0 && photos.TotalRecords > query.MaxRecords)
                            photos.TotalRecords = query.MaxRecords;
                    }
                    else
                        photos.TotalRecords = photos.Records.Count;
                    idr.Close();
                }
                myConnection.Close();

                // The result carries the one-based page index and the page size from the query.
                photos.PageIndex = query.PageIndex;
                photos.PageSize = query.PageSize;
                return photos;
            }
        }

        /// <summary>
        /// Returns photo order in its query.
        /// </summary>
        public override int GetPhotoOrder(int threadID, PhotoQuery query)
        {
            // Returns the position of one photo within a photo list. The photo id and the list
            // statement from BuildPhotoQuery go to the procedure, which returns the position as a
            // single scalar.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_Photo_GetSortOrder", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                myCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;
                myCommand.Parameters.Add("@sqlPopulate", SqlDbType.NText).Value = BuildPhotoQuery(query, databaseOwner);

                myConnection.Open();
                // The (int) unboxing cast needs the scalar to be a non-null Int32. A null result
                // or another numeric type throws here.
                int sortOrder = (int)myCommand.ExecuteScalar();
                myConnection.Close();
                return sortOrder;
            }
        }
        #endregion

        #region Threads

        /// <summary>
        /// Returns threadIDs by Owner
        /// </summary>
        public override List<int> GetThreadIDs(int ownerUserID)
        {
            // Returns the ids of all photos owned by one user, in the order the procedure returns
            // them. The list is empty when there are none.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_PhotoIDs_GetByOwnerID", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                myCommand.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = ownerUserID;

                List<int> list = new List<int>();
                myConnection.Open();
                using (SqlDataReader idr = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (idr.Read())
                    {
                        list.Add(Convert.ToInt32(idr["ThreadID"]));
                    }
                    idr.Close();
                }
                myConnection.Close();

                return list;
            }
        }
        #endregion

        #region Others
        /// <summary>
        /// Set sticky for a set of photos.
        /// </summary>
        public override void SetSticky(List<int> threadIDs, int specialOrder)
        {
            // Gives every listed photo the same SpecialOrder value, with one procedure call per id
            // over one connection.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_Photo_SetSticky", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //create the input parameter
                myCommand.Parameters.Add("@ThreadID", SqlDbType.Int);
                myCommand.Parameters.Add("@SpecialOrder", SqlDbType.Int).Value = specialOrder;

                myConnection.Open();
                foreach (int threadID in threadIDs)
                {
                    myCommand.Parameters["@ThreadID"].Value = threadID;
                    myCommand.ExecuteNonQuery();
                }
                myConnection.Close();
            }
        }

        /// <summary>
        /// Set Essential for a set of photos.
        /// </summary>
        public override void SetEssential(List<int> threadIDs, bool isEssential)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_Photo_SetEssential", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //create the input parameter
                myCommand.Parameters.Add("@ThreadID", SqlDbType.Int);
                // Both branches send the same value as isEssential itself. Every listed id is then
                // updated with one call each.
                if (isEssential)
                    myCommand.Parameters.Add("@IsEssential", SqlDbType.Bit).Value = true;
                else
                    myCommand.Parameters.Add("@IsEssential", SqlDbType.Bit).Value = false;

                myConnection.Open();
                foreach (int threadID in threadIDs)
                {
                    myCommand.Parameters["@ThreadID"].Value = threadID;
                    myCommand.ExecuteNonQuery();
                }
                myConnection.Close();
            }
        }
        #endregion

        #region PhotoComments

        /// <summary>
        /// Create photo comment with sql.
        /// </summary>
        public override void CreateComment(PhotoComment comment)
        {
            // Inserts a comment with the Create action. The procedure reports the new comment id
            // through the @PostID output parameter, and the photo it belongs to is passed as
            // @ThreadID.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_PhotoComment_CreateUpdate", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //create the input parameter
                myCommand.Parameters.Add("@Action", SqlDbType.Int).Value = (int)DataProviderAction.Create;
                // Section statistics are always updated when a comment is created through this
                // provider.
                myCommand.Parameters.Add("@UpdateSectionStatistics", SqlDbType.Bit).Value = true;
                myCommand.Parameters.Add("@PostID", SqlDbType.Int).Direction = ParameterDirection.Output; //comment id
                myCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = comment.ThreadID; //photo id
                myCommand.Parameters.Add("@ParentID", SqlDbType.Int).Value = comment.ParentID;
                myCommand.Parameters.Add("@OwnerUserID", SqlDbType.Int).Value = comment.OwnerUserID; //owner id
                myCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = comment.UserID; //comment representing user id
                myCommand.Parameters.Add("@Author", SqlDbType.NVarChar, 64).Value = comment.Author;
                myCommand.Parameters.Add("@Body", SqlDbType.NText).Value = comment.Body;
                myCommand.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)comment.AuditingStatus;
                myCommand.Parameters.Add("@UserHostAddress", SqlDbType.NVarChar, 64).Value = comment.UserHostAddress;
                myCommand.Parameters.Add("@IsApproved", SqlDbType.Bit).Value = comment.IsApproved;

                // Extended properties of the comment travel as the two NText name and value
                // parameters.
                SerializerData serializerData = comment.GetSerializerData();
                myCommand.Parameters.Add("@PropertyNames", SqlDbType.NText).Value = serializerData.Keys;
                myCommand.Parameters.Add("@PropertyValues", SqlDbType.NText).Value = serializerData.Values;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
                // If the output parameter is missing or DBNull, the conversion throws and the
                // empty catch swallows it. comment.PostID then keeps the value it had before the
                // call.
                try { comment.PostID = Convert.ToInt32(myCommand.Parameters["@PostID"].Value); }
                catch { }
            }
        }

        /// <summary>
        /// Delete photo comment with sql.
        /// </summary>
        public override void DeleteComment(int postID)
        {
            // Deletes one comment by its post id with a single procedure call.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_PhotoComment_Delete", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //create the input parameter
                myCommand.Parameters.Add("@PostID", SqlDbType.Int).Value = postID;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }

        /// <summary>
        /// Approve or unapprove comment.
        /// </summary>
        public override void ApproveComment(int postID, bool isApproved)
        {
            // Sets the approval state of one comment. The bool is bound to an Int parameter.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_PhotoComment_Approve", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //create the input parameter
                myCommand.Parameters.Add("@PostID", SqlDbType.Int).Value = postID;
                myCommand.Parameters.Add("@IsApproved", SqlDbType.Int).Value = isApproved;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }

        /// <summary>
        /// Updates auditing status for a set of comments.
        /// </summary>
        public override void UpdateCommentAuditingStatus(List<int> postIDs, AuditingStatuses auditingStatus)
        {
            // Applies one auditing status to each listed comment. It runs one procedure call per
            // id over a single connection, with no transaction across them.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_PhotoComment_UpdateAuditingStatus", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //create the input parameter
                myCommand.Parameters.Add("@PostID", SqlDbType.Int);
                myCommand.Parameters.Add("@AuditingStatus", SqlDbType.Int).Value = (int)auditingStatus;

                myConnection.Open();
                foreach (int postID in postIDs)
                {
                    myCommand.Parameters["@PostID"].Value = postID;
                    myCommand.ExecuteNonQuery();
                }
                myConnection.Close();
            }
        }

        /// <summary>
        /// Gets an photo comment object from the data store based on the PostID.
        /// </summary>
        public override PhotoComment GetComment(int postID, bool isApprovedFilter)
        {
            // Reads one comment, with the approval filter passed through to the procedure. Null is
            // returned when there is no row.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_PhotoComment_Get", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //create the input parameter
                myCommand.Parameters.Add("@PostID", SqlDbType.Int).Value = postID; 
                myCommand.Parameters.Add("@IsApprovedFilter", SqlDbType.Bit).Value = isApprovedFilter;

                PhotoComment comment = null;

                myConnection.Open();
                // SingleRow tells the provider that only one row is expected. CloseConnection
                // closes the connection when the reader closes.
                using (SqlDataReader idr = myCommand.ExecuteReader(CommandBehavior.SingleRow | CommandBehavior.CloseConnection))
                {
                    if (idr.Read())
                        comment = PopulatePhotoCommentFromIDataReader(idr);
                    idr.Close();
                }
                myConnection.Close();

                return comment;
            }
        }

        /// <summary>
        /// Returns PhotoCommentCollection
        /// </summary>
        public override PagingDataSet<PhotoComment> GetComments(PhotoCommentQuery query)
        {
            // Returns one page of comments using the same count and populate scheme as the other
            // list methods. Here both statements are built before the command is created.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                bool returnRecordCount = true;
                StringBuilder sbSqlCount = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");
                StringBuilder sbSqlPopulate = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED select ");

                // Same Top rules as GetPhotos. Here the unpaged page size and MaxRecords pass
                // through ValueHelper.GetSafeSqlInt before being written into the SQL text.
                if (!query.EnablePaging)
                {
                    sbSqlPopulate.AppendFormat(" Top {0} ", ValueHelper.GetSafeSqlInt(query.PageSize));
                    returnRecordCount = false;
                }
                else
                {
                    if (query.MaxRecords > 0)
                    {
                        sbSqlPopulate.AppendFormat(" Top {0} ", ValueHelper.GetSafeSqlInt(query.MaxRecords));
                    }
                    else
                    {
                        sbSqlPopulate.AppendFormat(" Top {0} ", query.PageSize * query.PageIndex);
                    }
                }


                // CanCount		
                sbSqlCount.Append(" count( P.PostID ) ");

                sbSqlPopulate.Append(" P.PostID ");

                StringBuilder sbForms;
                sbForms = new StringBuilder(" FROM " + databaseOwner + ".pribenix_PhotoComments P ");

                StringBuilder sbWhereClause = new StringBuilder(" WHERE 1=1 ");
                StringBuilder sbOrderBy = new StringBuilder(" ORDER BY ");

                // Only positive owner and user ids add a filter, so 0 or a negative value leaves
                // those columns unfiltered.
                if (query.OwnerUserID > 0)
                    sbWhereClause.AppendFormat(" and P.OwnerUserID = {0} ", query.OwnerUserID);
                // The thread filter applies to any value of 0 or more, and only -1 or lower turns
                // it off. For example, ThreadID 0 adds "P.ThreadID = 0".
                if (query.ThreadID > -1)
                    sbWhereClause.AppendFormat(" and P.ThreadID = {0} ", query.ThreadID);
                // The approval state is written as its integer value. With no value given,
                // approved and unapproved comments are both included.
                if (query.ApproveStatus.HasValue)
                    sbWhereClause.AppendFormat(" and P.IsApproved = {0} ", (int)query.ApproveStatus.Value);
                if (query.UserID > 0)
                    sbWhereClause.AppendFormat(" and P.UserID = {0} ", query.UserID);

                // The display status maps to equality or greater-than on the comment's
                // AuditingStatus, by the same rules GetPhotos uses for photos.
                if (query.AuditingStatusForDisplay.HasValue)
                {
                    switch (query.AuditingStatusForDisplay.Value)
                    {
                        case AuditingStatusesForDisplay.Passed:
                        case AuditingStatusesForDisplay.PendingApproval:
                        case AuditingStatusesForDisplay.Rejected:
                        case AuditingStatusesForDisplay.Recycled:
                            sbWhereClause.AppendFormat(" and P.AuditingStatus ={0} ", (int)query.AuditingStatusForDisplay.Value);
                            break;
                        case AuditingStatusesForDisplay.PassedOrPendingApproval:
                        case AuditingStatusesForDisplay.PendingApprovalOrReject:
                            sbWhereClause.AppendFormat(" and P.AuditingStatus > {0} ", (int)query.AuditingStatusForDisplay.Value);
                            break;
                        default:
                            break;
                    }
                }

                // The keyword is escaped and wrapped in percent signs for a contains match on the
                // comment body.
                if (!string.IsNullOrEmpty(query.BodyKeywords))
                    sbWhereClause.AppendFormat(" and P.Body like '%{0}%' ", EscapeSqlString(query.BodyKeywords));

                // Every SortBy value orders by post date. Only the direction varies, taken from
                // SortOrder.
                switch (query.SortBy)
                {
                    case GalleryCommentsSortBy.PostDate:
                    default:
                        sbOrderBy.Append(" P.PostDate ");
                        break;
                }
                if (query.SortOrder == DalroNia.Common.SortOrder.Descending)
                    sbOrderBy.Append(" desc ");

                sbSqlCount.Append(sbForms.ToString());
                sbSqlCount.Append(sbWhereClause.ToString());

                sbSqlPopulate.Append(sbForms.ToString());
                sbSqlPopulate.Append(sbWhereClause.ToString());
                sbSqlPopulate.Append(sbOrderBy.ToString());

                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_PhotoComments_Get", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;


                myCommand.Parameters.Add("@sqlPopulate", SqlDbType.NText).Value = sbSqlPopulate.ToString();
                myCommand.Parameters.Add("@sqlCount", SqlDbType.NText).Value = sbSqlCount.ToString();
                myCommand.Parameters.Add("@returnRecordCount", SqlDbType.Bit).Value = returnRecordCount;

                myCommand.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.PageIndex - 1;
                myCommand.Parameters.Add("@PageSize", SqlDbType.Int).Value = ValueHelper.GetSafeSqlInt(query.PageSize);


                PagingDataSet<PhotoComment> comments = new PagingDataSet<PhotoComment>();
                myConnection.Open();
                // Reads comment rows first. When a count was requested, the total comes from the
                // next result set and is clamped to MaxRecords. Otherwise the total is the number
                // of rows read.
                using (SqlDataReader idr = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (idr.Read())
                        comments.Records.Add(PopulatePhotoCommentFromIDataReader(idr));

                    if (returnRecordCount)
                    {
                        if (idr.NextResult() && idr.Read())
                            comments.TotalRecords = Convert.ToInt32(idr[0]);
                        if (query.MaxRecords > 0 && comments.TotalRecords > query.MaxRecords)
                            comments.TotalRecords = query.MaxRecords;
                    }
                    else
                        comments.TotalRecords = comments.Records.Count;
                    idr.Close();
                }
                myConnection.Close();

                comments.PageIndex = query.PageIndex;
                comments.PageSize = query.PageSize;
                return comments;
            }
        }
        #endregion

        #region Miscs

        /// <summary>
        /// Update photoSite category with sql.
        /// </summary>
        public override void UpdatePhotoSiteCategories(int fromSiteCategoryID, int toSiteCategoryID)
        {
            // Passes a source and a target site category id to the procedure in a single call,
            // with no per-photo loop on this side.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_Photo_UpdateSiteCategoryByCategoryID", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //create the input parameter
                myCommand.Parameters.Add("@fromSiteCategoryID", SqlDbType.Int).Value = fromSiteCategoryID;
                myCommand.Parameters.Add("@toSiteCategoryID", SqlDbType.Int).Value = toSiteCategoryID;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }
        #endregion

        #region PhotoMetadata

        /// <summary>
        /// Update photo metadata.
        /// </summary>
        public override void UpdatePhotoMetadata(int threadID, MiroVel.ImageMetadata.Metadata metadata)
        {
            // Replaces the stored metadata of one photo. The metadata is turned into text by
            // ConvertMetadataToXML and sent as one NText parameter together with the thread id.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_PhotoMetaData_Update", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                myCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;
                myCommand.Parameters.Add("@MetadataList", SqlDbType.NText).Value = ConvertMetadataToXML(metadata);

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }

        /// <summary>
        /// Get photo metadata.
        /// </summary>
        public override Metadata GetPhotoMetadata(int threadID)
        {
            // Builds one Metadata object from all returned rows, with each row added to the same
            // object. When there are no rows, an empty Metadata is returned, not null.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_PhotoMetaData_Get", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                myCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = threadID;
                Metadata metadata = new Metadata();

                myConnection.Open();
                // No CloseConnection behavior is given here, so the connection stays open after
                // the reader closes. It is closed by the explicit Close and by the using block.
                using (SqlDataReader idr = myCommand.ExecuteReader())
                {
                    while (idr.Read())
                    {
                        PopulateMetadataFromIDataReader(idr, metadata);
                    }
                    idr.Close();
                }
                myConnection.Close();

                return metadata;
            }
        }
        #endregion

        #region Ratings
        public override void Rate(DalroNia.Application.Rating rating)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_PhotoRating_Rate", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                myCommand.Parameters.Add("@Author", SqlDbType.NVarChar, 64).Value = rating.Author;
                myCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = rating.ItemID;
                myCommand.Parameters.Add("@Rate", SqlDbType.Int).Value = rating.Rate;
                myCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = rating.UserID;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myCommand.Dispose();
                myConnection.Close();
            }
        }

        /// <summary>
        /// Returns all ratings for one photo id, in procedure order. The list is empty when there
        /// are none.
        /// </summary>
        public override List<DalroNia.Application.Rating> GetRatings(int itemID)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_PhotoRatings_GetByThreadID", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                myCommand.Parameters.Add("@ThreadID", SqlDbType.Int).Value = itemID;

                List<DalroNia.Application.Rating> ratings = new List<DalroNia.Application.Rating>();
                myConnection.Open();
                using (SqlDataReader idr = myCommand.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (idr.Read())
                        ratings.Add(PopulateRatingFromIDataReader(idr));
                    idr.Close();
                }
                myCommand.Dispose();
                myConnection.Close();

                return ratings;
            }
        }
        #endregion

        #region User
       
        /// <summary>
        /// Deletes a user from the dalronia database and set content owner user id to a given userid while gallery plugin sql dataprovider doesn't equal to dalronia's.
        /// </summary>
        public override void DeleteUserAndReassignContent(int userID, string reassignUserName)
        {
            // Removes a user through the procedure and passes the name of the user who takes over
            // that user's gallery content.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_Photo_DeleteUserAndReassignContent", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                //create the input parameter
                myCommand.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                myCommand.Parameters.Add("@ReassignUserName", SqlDbType.NVarChar, 64).Value = reassignUserName;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }
        #endregion


        #region Statistics

        /// <summary>
        /// Runs the photo statistics procedure, which takes no parameters.
        /// </summary>
        public override void ExecuteStatistics()
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_Task_Photo_Statistics", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                myConnection.Open();
                myCommand.ExecuteNonQuery();
                myConnection.Close();
            }
        }
        #endregion
     
        #region private methods, functions, and enums
        
        /// <summary>
        /// Create photo list query.
        /// </summary>
        private string BuildPhotoQuery(PhotoQuery query, string databaseOwner)
        {
            // Builds the same filtered and sorted photo id statement as GetPhotos, but without a
            // count statement. There are three differences. A paged query without MaxRecords gets
            // no Top, so the whole filtered list is selected. StickyAndMostRecent has no case and
            // falls to the PostDate default. The owner schema comes from the parameter, not from
            // the field.
            StringBuilder sbSqlPopulate = new StringBuilder("SET Transaction Isolation Level Read UNCOMMITTED ");
            // The select part is built apart from the isolation prefix and joined after it, before
            // FROM, WHERE and ORDER BY.
            StringBuilder sbSqlTables = new StringBuilder(" select ");

            // An unpaged query is limited to PageSize. A paged query is limited only when
            // MaxRecords is positive.
            if (!query.EnablePaging)
                sbSqlTables.AppendFormat(" Top {0} ", query.PageSize);
            else
            {
                if (query.MaxRecords > 0)
                    sbSqlTables.AppendFormat(" Top {0} ", query.MaxRecords);
            }


            // CanPopulate
            sbSqlTables.Append(" T.ThreadID ");


            StringBuilder sbForms = new StringBuilder();
            sbForms.AppendFormat(" from {0}.pribenix_Photos T  ", databaseOwner);

            StringBuilder sbWhereClause = new StringBuilder(" WHERE 1=1 ");
            StringBuilder sbOrderBy = new StringBuilder(" ORDER BY ");

            // Tag, status, owner, public, owner-list, keyword and category filters are built
            // exactly as in GetPhotos.
            if (!string.IsNullOrEmpty(query.TagName))
            {
                sbForms.AppendFormat(" join {0}.pribenix_PhotosInUserTags Item on Item.ItemID = T.ThreadID inner join {0}.pribenix_PhotoUserTags Tag on Item.TagID = Tag.TagID ", databaseOwner);
                sbWhereClause.AppendFormat("  and Tag.TagName = '{0}'  ", EscapeSqlString(query.TagName));
            }

            if (query.AuditingStatusForDisplay.HasValue)
            {
                switch (query.AuditingStatusForDisplay.Value)
                {
                    case AuditingStatusesForDisplay.Passed:
                    case AuditingStatusesForDisplay.PendingApproval:
                    case AuditingStatusesForDisplay.Rejected:
                    case AuditingStatusesForDisplay.Recycled:
                        sbWhereClause.AppendFormat(" and T.AuditingStatus ={0} ", (int)query.AuditingStatusForDisplay.Value);
                        break;
                    case AuditingStatusesForDisplay.PassedOrPendingApproval:
                    case AuditingStatusesForDisplay.PendingApprovalOrReject:
                        sbWhereClause.AppendFormat(" and T.AuditingStatus > {0} ", (int)query.AuditingStatusForDisplay.Value);
                        break;
                    default:
                        break;
                }
            }

            if (query.OwnerUserID > 0)
                sbWhereClause.AppendFormat(" and T.OwnerUserID = {0} ", query.OwnerUserID);
            if (query.OnlyPublic)
                sbWhereClause.AppendFormat(" and T.IsPublic = 1 ");
            if (query.FilterKey != null && query.FilterKey.Length > 0)
                sbWhereClause.AppendFormat(" and T.OwnerUserID in ({0}) ", SanitizeIDList(query.FilterKey));
            if (!string.IsNullOrEmpty(query.SubjectKeywords))
                sbWhereClause.AppendFormat(" and T.Subject like '%{0}%' ", EscapeSqlString(query.SubjectKeywords));

            if (query.SiteCategoryID > 0) 
            {
                if (query.IncludeSiteCategoryDescendant)
                {
                    // Expands a category into itself and its children. For example, 5 with
                    // children 8 and 9 gives "in (5,8,9)".
                    List<SiteCategory> siteCategories = SiteCategories.Instance(ApplicationIDs.Instance().Gallery()).GetAllChilds(query.SiteCategoryID);
                    StringBuilder IDs = new StringBuilder();
                    IDs.Append(query.SiteCategoryID);
                    if (siteCategories != null && siteCategories.Count > 0)
                    {
                        foreach (SiteCategory siteCategory in siteCategories)
                            IDs.AppendFormat(",{0}", siteCategory.CategoryID);
                    }
                    sbWhereClause.AppendFormat(" and T.SiteCategoryID in ({0}) ", IDs.ToString());
                }
                else
                    sbWhereClause.AppendFormat(" and  T.SiteCategoryID={0} ", query.SiteCategoryID);
            }
            if (query.UserCategoryID > 0)
                sbWhereClause.AppendFormat(" and T.UserCategoryID = {0} ", query.UserCategoryID);

            string sortFieldName = string.Empty;
            // The sort columns match GetPhotos except for StickyAndMostRecent, which reaches the
            // default and sorts by PostDate only.
            switch (query.SortBy)
            {
                case PhotoSortBy.MostRecent:
                    sbOrderBy.Append(" T.PostDate");
                    sortFieldName = "T.PostDate";
                    break;
                case PhotoSortBy.TotalReplies:
                    sbOrderBy.Append(" T.CommentCount ");
                    sortFieldName = "T.CommentCount";
                    break;
                case PhotoSortBy.TotalViews:
                    sbOrderBy.Append(" T.HitTimes ");
                    sortFieldName = "T.HitTimes";
                    break;
                case PhotoSortBy.RatingSum:
                    sbOrderBy.Append(" T.RatingSum ");
                    sortFieldName = "T.RatingSum";
                    break;
                default:
                    sbOrderBy.Append(" T.PostDate");
                    sortFieldName = "P.PostDate";
                    break;
            }
            // The direction suffix applies to the single sort column chosen above.
            if (query.SortOrder == DalroNia.Common.SortOrder.Descending)
                sbOrderBy.Append(" desc");

           
            // The final text is the isolation setting, then select with its Top limit, then FROM
            // with any joins, then WHERE, then ORDER BY.
            sbSqlPopulate.Append(sbSqlTables.ToString());
            sbSqlPopulate.Append(sbForms.ToString());
            sbSqlPopulate.Append(sbWhereClause.ToString());
            sbSqlPopulate.Append(sbOrderBy.ToString());

            return sbSqlPopulate.ToString();
        }

        /// <summary>
        /// Escapes single quotes for use inside a SQL string literal.
        /// </summary>
        private static string EscapeSqlString(string value)
        {
            // Returns null unchanged. Otherwise it doubles each single quote so the text can sit
            // between quotes in a SQL literal: it's becomes it''s. No other characters are
            // touched.
            return value == null ? value : value.Replace("'", "''");
        }

        /// <summary>
        /// Keeps only digits, commas and spaces of an ID list.
        /// </summary>
        private static string SanitizeIDList(string value)
        {
            // The input must not be null, because iterating over a null string throws. Both
            // callers check FilterKey first. Only digits, commas and spaces are kept, in order, so
            // "1, 2x3" becomes "1, 23".
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                if ((c >= '0' && c <= '9') || c == ',' || c == ' ')
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Save counter objects with sql.
        /// </summary>
        public override void SavePhotoCounterQueue(Dictionary<int, CountObject> countObjects)
        {
            // Writes queued view counts for photos, running the procedure once per dictionary
            // entry over one open connection. The key is sent as the item id, together with both
            // the RSS and web view counts. An empty dictionary runs nothing.
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_PhotoView_Add", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                myCommand.Parameters.Add("@ItemID", SqlDbType.Int);
                myCommand.Parameters.Add("@RssViewCount", SqlDbType.Int);
                myCommand.Parameters.Add("@WebViewCount", SqlDbType.Int);

                myConnection.Open();
                foreach (var view in countObjects)
                {
                    myCommand.Parameters["@ItemID"].Value = view.Key;
                    myCommand.Parameters["@RssViewCount"].Value = view.Value.RssViewCount;
                    myCommand.Parameters["@WebViewCount"].Value = view.Value.WebViewCount;

                    myCommand.ExecuteNonQuery();
                }
                myConnection.Close();
            }
        }


        /// <summary>
        /// Writes queued view counts for photo sections in the same way. Only the web view count of
        /// each entry is sent, and the RSS count is not used.
        /// </summary>
        public override void SavePhotoSectionCounterQueue(Dictionary<int, CountObject> countObjects)
        {
            using (SqlConnection myConnection = GetSqlConnection())
            {
                SqlCommand myCommand = new SqlCommand(databaseOwner + ".pribenix_PhotoSectionView_Add", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                myCommand.Parameters.Add("@ItemID", SqlDbType.Int);
                myCommand.Parameters.Add("@WebViewCount", SqlDbType.Int);

                myConnection.Open();
                foreach (var view in countObjects)
                {
                    myCommand.Parameters["@ItemID"].Value = view.Key;
                    myCommand.Parameters["@WebViewCount"].Value = view.Value.WebViewCount;

                    myCommand.ExecuteNonQuery();
                }
                myConnection.Close();
            }
        }

        #endregion
    }
}
