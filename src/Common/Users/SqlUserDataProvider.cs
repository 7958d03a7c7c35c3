/*
 * Reads and writes user data in SQL Server by calling stored procedures named as the configured
 * owner, a dot and a fixed procedure name. Each method opens its own connection from the stored
 * connection string, fills the parameters, runs one command and maps the returned rows onto the
 * common model types. No state is shared between calls beyond the two fields set in the
 * constructor. GetUser reads three result sets in a fixed order and builds the subtype chosen by
 * the user-type column. The paged queries send int.MaxValue as the page size to fetch every row
 * when paging is off.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace DalroNia.Common
{
    /// <summary>
    /// 用户数据提供者（SQL Server）
    /// </summary>
    public class SqlUserDataProvider : UserDataProvider
    {
        /// <summary>
        /// Schema prefix for every procedure name, so an owner of "dbo" calls
        /// "dbo.pribenix_User_Get"; the constructor replaces this initial value.
        /// </summary>
        private string databaseOwner = "dbo";
        private string connectionString = null;

        /// <summary>
        /// Both values are kept as given and used by every later call.
        /// </summary>
        public SqlUserDataProvider(string databaseOwner, string connectionString)
        {
            this.databaseOwner = databaseOwner;
            this.connectionString = connectionString;
        }

        public override User GetUser(int userID, string userName)
        {
            // The connection is disposed when the using block ends, including on the early returns
            // inside the reader block.
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_User_Get", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                // A null user name is sent as DBNull, so the procedure can tell "no name given"
                // apart from an empty name and look up by ID instead.
                command.Parameters.Add("@UserName", SqlDbType.NVarChar, 64).Value = (object)userName ?? DBNull.Value;

                connection.Open();
                // CloseConnection ties the connection to the reader, so disposing the reader also
                // closes the connection.
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // No row in the first result set means no matching user, and the caller gets
                    // null rather than an exception.
                    if (!dr.Read())
                        return null;

                    // The user-type column picks the concrete class: Person gives a PersonUser,
                    // Company gives a CompanyUser, and any other value falls back to a plain User.
                    UserTypes userType = (UserTypes)(int)dr["UserType"];
                    User user = userType == UserTypes.Person ? new PersonUser() : userType == UserTypes.Company ? new CompanyUser() : new User();
                    user.UserID = (int)dr["UserID"];
                    user.MembershipID = (Guid)dr["MembershipID"];
                    user.UserName = (string)dr["UserName"];
                    user.DisplayName = (string)dr["DisplayName"];
                    user.Password = (string)dr["Password"];
                    user.PrivateEmail = (string)dr["PrivateEmail"];
                    user.PublicEmail = (string)dr["PublicEmail"];
                    // Set again because a plain User has no constructor that assigns a type, so
                    // without this line the fallback case would lose the stored value.
                    user.UserType = userType;
                    user.IsActivated = (bool)dr["IsActivated"];
                    user.IsBanned = (bool)dr["IsBanned"];
                    user.Language = (string)dr["Language"];
                    user.Theme = (string)dr["Theme"];
                    user.ThemeAppearance = (string)dr["ThemeAppearance"];
                    user.Rank = (int)dr["Rank"];
                    user.DatabaseQuota = (long)dr["DatabaseQuota"];
                    user.DatabaseQuotaUsed = (long)dr["DatabaseQuotaUsed"];
                    user.CreateDate = (DateTime)dr["CreateDate"];
                    user.LastActivity = (DateTime)dr["LastActivity"];

                    // The second result set lists the user's role names, one per row; an empty set
                    // leaves RoleNames empty, so IsAdministrator is then false.
                    dr.NextResult();
                    while (dr.Read())
                        user.RoleNames.Add((string)dr["RoleName"]);

                    // The third result set holds the person profile, so this must come after the
                    // role rows have been consumed, or the profile columns would not be found.
                    dr.NextResult();
                    PersonUser personUser = user as PersonUser;
                    // The profile is only read for a PersonUser that has a profile row; otherwise
                    // the constructor defaults stay, such as Birthday at DateTime.MinValue and
                    // EnableDisplayInMemberList true. A CompanyUser is returned with only the base
                    // fields and roles.
                    if (personUser != null && dr.Read())
                        PopulatePersonUserProfile(personUser, dr);
                    return user;
                }
            }
        }

        /// <summary>
        /// 读取个人用户的资料（尚未填写资料时保持默认值）
        /// </summary>
        private void PopulatePersonUserProfile(PersonUser user, SqlDataReader dr)
        {
            // Columns are read by name, so their order in the result set does not matter, but each
            // named column must be present in the third result set.
            user.CommonName = (string)dr["CommonName"];
            user.NickName = (string)dr["NickName"];
            user.Gender = (Genders)(int)dr["Gender"];
            user.Birthday = (DateTime)dr["Birthday"];
            user.NowAreaID = (int)dr["NowAreaID"];
            user.HomeAreaID = (int)dr["HomeAreaID"];
            user.AvatarUrl = (string)dr["AvatarUrl"];
            user.EnableDisplayInMemberList = (bool)dr["EnableDisplayInMemberList"];
            user.Degree = (int)dr["Degree"];
            user.School = (string)dr["School"];
            user.Interest = (string)dr["Interest"];
            user.Expertise = (string)dr["Expertise"];
            user.Stature = (int)dr["Stature"];
            user.Weight = (int)dr["Weight"];
            user.Shape = (int)dr["Shape"];
            user.Blood = (int)dr["Blood"];
            user.Marriage = (int)dr["Marriage"];
            user.Mobile = (string)dr["Mobile"];
            user.MsnIM = (string)dr["MsnIM"];
            user.YahooIM = (string)dr["YahooIM"];
            user.QQIM = (string)dr["QQIM"];
            user.SkypeIM = (string)dr["SkypeIM"];
            user.HomeTel = (string)dr["HomeTel"];
            user.HomeFax = (string)dr["HomeFax"];
            user.PersonAddress = (string)dr["PersonAddress"];
            user.PersonPostcode = (string)dr["PersonPostcode"];
            user.PersonalHomepage = (string)dr["PersonalHomepage"];
            user.Title = (string)dr["Title"];
            user.TitleLevel = (int)dr["TitleLevel"];
            user.JobSort = (string)dr["JobSort"];
            user.CompanyName = (string)dr["CompanyName"];
            user.CompanyTrade = (int)dr["CompanyTrade"];
            user.CompanyAreaID = (int)dr["CompanyAreaID"];
            user.WorkTel = (string)dr["WorkTel"];
            user.CompanyFax = (string)dr["CompanyFax"];
            user.CompanyAddress = (string)dr["CompanyAddress"];
            user.CompanyPostcode = (string)dr["CompanyPostcode"];
            user.CompanyWebAddress = (string)dr["CompanyWebAddress"];
        }

        public override int CreateUser(User user)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_User_Create", connection);
                command.CommandType = CommandType.StoredProcedure;
                // UserName, DisplayName and Password are passed as they are, while the optional
                // e-mail and language below are turned into empty strings when null.
                command.Parameters.Add("@UserName", SqlDbType.NVarChar, 64).Value = user.UserName;
                command.Parameters.Add("@DisplayName", SqlDbType.NVarChar, 64).Value = user.DisplayName;
                command.Parameters.Add("@Password", SqlDbType.NVarChar, 128).Value = user.Password;
                command.Parameters.Add("@PrivateEmail", SqlDbType.NVarChar, 256).Value = user.PrivateEmail ?? string.Empty;
                command.Parameters.Add("@UserType", SqlDbType.Int).Value = (int)user.UserType;
                command.Parameters.Add("@Language", SqlDbType.NVarChar, 32).Value = user.Language ?? string.Empty;
                // The procedure reports the new user's ID through this output parameter.
                command.Parameters.Add("@UserID", SqlDbType.Int).Direction = ParameterDirection.Output;

                connection.Open();
                command.ExecuteNonQuery();
                // The output value can only be read after ExecuteNonQuery has finished, and the
                // cast needs the procedure to have set it to an integer.
                return (int)command.Parameters["@UserID"].Value;
            }
        }

        public override void UpdateThemeAppearance(User user)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_User_UpdateThemeAppearance", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = user.UserID;
                // Null theme values are stored as empty strings, so reading the user back gives ""
                // rather than null.
                command.Parameters.Add("@Theme", SqlDbType.NVarChar, 64).Value = user.Theme ?? string.Empty;
                command.Parameters.Add("@ThemeAppearance", SqlDbType.NVarChar, 64).Value = user.ThemeAppearance ?? string.Empty;

                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        public override void UpdateDatabaseQuota(User user)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_User_UpdateDatabaseQuota", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = user.UserID;
                // Both the quota and the used amount are written together from the passed object,
                // so the caller must have both values current before calling.
                command.Parameters.Add("@DatabaseQuota", SqlDbType.BigInt).Value = user.DatabaseQuota;
                command.Parameters.Add("@DatabaseQuotaUsed", SqlDbType.BigInt).Value = user.DatabaseQuotaUsed;

                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        public override void CreateUserVisit(int userID, int visitorUserID)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                // Records one visit of visitorUserID to userID's space; the procedure receives
                // only the two IDs.
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_UserVisit_Create", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                command.Parameters.Add("@VisitorUserID", SqlDbType.Int).Value = visitorUserID;

                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        public override System.Collections.Generic.List<int> GetPersonUserIDs(PersonUserQuery query, out int totalRecords)
        {
            System.Collections.Generic.List<int> userIDs = new System.Collections.Generic.List<int>();
            // Set up front so the out parameter has a value even when the procedure returns no
            // count row.
            totalRecords = 0;
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_PersonUsers_Get", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@RoleID", SqlDbType.Int).Value = query.RoleID;
                command.Parameters.Add("@Rank", SqlDbType.Int).Value = query.Rank;
                // With paging off the whole list fits on one page, for example PageSize 20 with
                // EnablePaging false sends int.MaxValue.
                command.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.EnablePaging ? query.PageSize : int.MaxValue;
                // A page index of zero or less is sent as 1, so EnablePaging true with PageIndex 0
                // asks for the first page. RoleID and Rank above go through unchanged, so a 0
                // filter reaches the procedure as 0.
                command.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.EnablePaging && query.PageIndex > 0 ? query.PageIndex : 1;

                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                        userIDs.Add((int)dr["UserID"]);
                    // The first result set holds only the IDs of the requested page, and the
                    // second holds a single row with the total count across all pages.
                    dr.NextResult();
                    if (dr.Read())
                        totalRecords = (int)dr["TotalRecords"];
                }
            }
            return userIDs;
        }

        public override System.Collections.Generic.List<Role> GetRoles(int applicationID)
        {
            System.Collections.Generic.List<Role> roles = new System.Collections.Generic.List<Role>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_Roles_Get", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@ApplicationID", SqlDbType.Int).Value = applicationID;

                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        // Each row becomes a new Role, so the list keeps the procedure's row order
                        // and any duplicate rows.
                        Role role = new Role();
                        role.RoleID = (int)dr["RoleID"];
                        role.ApplicationID = (int)dr["ApplicationID"];
                        role.RoleName = (string)dr["RoleName"];
                        role.FriendlyRoleName = (string)dr["FriendlyRoleName"];
                        role.Description = (string)dr["Description"];
                        roles.Add(role);
                    }
                }
            }
            return roles;
        }

        public override System.Collections.Generic.List<int> GetDisabledApplicationIDs()
        {
            System.Collections.Generic.List<int> applicationIDs = new System.Collections.Generic.List<int>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_Applications_GetDisabled", connection);
                command.CommandType = CommandType.StoredProcedure;
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Convert.ToInt32 accepts any numeric column type, not only int.
                    while (dr.Read())
                        applicationIDs.Add(Convert.ToInt32(dr["ApplicationID"]));
                }
            }
            return applicationIDs;
        }

        public override System.Collections.Generic.Dictionary<int, UserApplicationSetting> GetUserApplicationSettings(int userID)
        {
            System.Collections.Generic.Dictionary<int, UserApplicationSetting> settings = new System.Collections.Generic.Dictionary<int, UserApplicationSetting>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_UserApplicationSettings_Get", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@UserID", SqlDbType.Int).Value = userID;
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        UserApplicationSetting setting = new UserApplicationSetting();
                        setting.UserID = Convert.ToInt32(dr["UserID"]);
                        setting.ApplicationID = Convert.ToInt32(dr["ApplicationID"]);
                        setting.DisplayInUserDomain = Convert.ToBoolean(dr["DisplayInUserDomain"]);
                        // Assigning through the indexer means a repeated ApplicationID keeps the
                        // last row instead of throwing as Add would.
                        settings[setting.ApplicationID] = setting;
                    }
                }
            }
            return settings;
        }

        public override RecommendationType GetRecommendationType(int typeID)
        {
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_RecommendationType_Get", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@TypeID", SqlDbType.Int).Value = typeID;
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // An unknown type ID gives null.
                    if (!dr.Read())
                        return null;
                    RecommendationType type = new RecommendationType();
                    type.TypeID = Convert.ToInt32(dr["TypeID"]);
                    type.ApplicationID = Convert.ToInt32(dr["ApplicationID"]);
                    // Convert.ToString turns a NULL name into an empty string.
                    type.Name = Convert.ToString(dr["Name"]);
                    return type;
                }
            }
        }

        public override PagingDataSet<RecommendedItem> GetRecommendedItems(RecommendedItemQuery query)
        {
            PagingDataSet<RecommendedItem> items = new PagingDataSet<RecommendedItem>();
            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = new SqlCommand(databaseOwner + ".pribenix_RecommendedItems_Get", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@ApplicationID", SqlDbType.Int).Value = query.ApplicationID;
                command.Parameters.Add("@CommendTypeID", SqlDbType.Int).Value = query.CommendTypeID;
                // The SortOrder enum becomes a single bit: Descending sends 1 and any other value
                // sends 0.
                command.Parameters.Add("@SortDescending", SqlDbType.Bit).Value = query.SortOrder == SortOrder.Descending;
                // Unlike GetPersonUserIDs, the page index is passed unchanged when paging is on,
                // so a value of 0 or less reaches the procedure as given.
                command.Parameters.Add("@PageIndex", SqlDbType.Int).Value = query.EnablePaging ? query.PageIndex : 1;
                command.Parameters.Add("@PageSize", SqlDbType.Int).Value = query.EnablePaging ? query.PageSize : int.MaxValue;
                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                    {
                        RecommendedItem item = new RecommendedItem();
                        item.RecommendID = Convert.ToInt32(dr["RecommendID"]);
                        item.ApplicationID = Convert.ToInt32(dr["ApplicationID"]);
                        item.CommendTypeID = Convert.ToInt32(dr["CommendTypeID"]);
                        item.ItemID = Convert.ToInt32(dr["ItemID"]);
                        item.ItemName = Convert.ToString(dr["ItemName"]);
                        item.AuthorUserID = Convert.ToInt32(dr["AuthorUserID"]);
                        item.DateCreated = Convert.ToDateTime(dr["DateCreated"]);
                        items.Records.Add(item);
                    }
                    // The total is read from the first column of a second result set only when one
                    // exists; otherwise TotalRecords keeps the value PagingDataSet starts with.
                    if (dr.NextResult() && dr.Read())
                        items.TotalRecords = Convert.ToInt32(dr[0]);
                }
            }
            // These copy the query's values even when paging was off, so the result shows the
            // requested page settings rather than the int.MaxValue that was sent.
            items.PageIndex = query.PageIndex;
            items.PageSize = query.PageSize;
            return items;
        }
    }
}
