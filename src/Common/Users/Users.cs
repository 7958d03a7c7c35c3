/*
 * Implements user lookup, creation, login checking and two profile updates on top of
 * UserDataProvider.Instance(). Lookups by ID or by name go through GetCachedUser, which stores
 * each loaded user in the current HTTP request's Items under both an ID key and a lower-cased name
 * key, so repeat lookups in one request reuse the loaded object. The update methods write through
 * the provider and then drop both keys. CreateUser and ValidUser pass isCacheable false to bypass
 * the request cache, and both compare passwords in the form EncryptPassword produces.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Web;

namespace DalroNia.Common
{
    /// <summary>
    /// 用户业务逻辑
    /// </summary>
    public static class Users
    {
        /// <summary>
        /// Both key forms share this prefix, e.g. user 42 named "Alice" is cached under "User:42"
        /// and "User:alice".
        /// </summary>
        private const string UserCacheKeyPrefix = "User:";

        #region Get

        /// <summary>
        /// 根据用户ID获取用户，不存在时返回null
        /// </summary>
        public static User GetUser(int userID)
        {
            return GetUser(userID, true);
        }

        /// <summary>
        /// 根据用户ID获取用户，不存在时返回null
        /// </summary>
        /// <param name="isCacheable">是否使用本次请求内的缓存</param>
        public static User GetUser(int userID, bool isCacheable)
        {
            if (userID <= 0)
                return null;
            return GetCachedUser(UserCacheKeyPrefix + userID, isCacheable, delegate { return UserDataProvider.Instance().GetUser(userID, null); });
        }

        /// <summary>
        /// 根据用户名获取用户，不存在时返回null
        /// </summary>
        public static User GetUser(string userName)
        {
            return GetUser(userName, true);
        }

        /// <summary>
        /// 根据用户名获取用户，不存在时返回null
        /// </summary>
        /// <param name="isCacheable">是否使用本次请求内的缓存</param>
        public static User GetUser(string userName, bool isCacheable)
        {
            if (string.IsNullOrEmpty(userName))
                return null;
            // The key is lower-cased so "Alice" and "alice" share one cache entry, while the
            // provider gets the name as given with ID 0 so it selects by name.
            return GetCachedUser(UserCacheKeyPrefix + userName.ToLowerInvariant(), isCacheable, delegate { return UserDataProvider.Instance().GetUser(0, userName); });
        }

        /// <summary>
        /// 匿名用户
        /// </summary>
        public static User GetAnonymousUser()
        {
            // Builds a new, unsaved User on every call, flagged anonymous and activated, with a
            // display name localized to the current user's language and the site's default
            // language.
            User user = new User();
            user.UserName = "Anonymous";
            user.DisplayName = ResourceManager.GetString("Common_AnonymousDisplayName", Globals.GetCurrentUserLanguage());
            user.UserType = UserTypes.Person;
            user.Language = SiteSettingsManager.GetSiteSettings().Language;
            user.IsActivated = true;
            user.IsAnonymous = true;
            return user;
        }

        /// <summary>
        /// 用户的标识与称呼，用户不存在时返回null
        /// </summary>
        public static UserIdentifier GetUserIdentifier(int userID)
        {
            User user = GetUser(userID);
            if (user == null)
                return null;

            UserIdentifier identifier = new UserIdentifier();
            identifier.UserID = user.UserID;
            identifier.UserName = user.UserName;
            identifier.CommonName = user.CommonName ?? string.Empty;
            identifier.NickName = user.NickName ?? string.Empty;
            return identifier;
        }

        private static User GetCachedUser(string key, bool isCacheable, Func<User> load)
        {
            HttpContext context = HttpContext.Current;
            if (!isCacheable || context == null)
                return load();

            // A miss is not remembered: when load returns null nothing is stored, so the next
            // lookup for the same key asks the provider again.
            User user = context.Items[key] as User;
            if (user == null)
            {
                user = load();
                if (user != null)
                {
                    // The result goes under both keys whichever one was looked up, so a lookup by
                    // name followed by one by ID in the same request finds the cached object.
                    context.Items[UserCacheKeyPrefix + user.UserID] = user;
                    context.Items[UserCacheKeyPrefix + user.UserName.ToLowerInvariant()] = user;
                }
            }
            return user;
        }

        /// <summary>
        /// 按查询获取个人用户（角色、等级；不分页时取全部）
        /// </summary>
        public static PagingDataSet<PersonUser> GetPersonUsers(PersonUserQuery query)
        {
            int totalRecords;
            PagingDataSet<PersonUser> users = new PagingDataSet<PersonUser>();
            // The provider returns only IDs and the total count; each user is then loaded singly
            // without the cache, and any that is missing or not a PersonUser is dropped, so
            // Records can hold fewer entries than the page while TotalRecords keeps the provider's
            // count.
            foreach (int userID in UserDataProvider.Instance().GetPersonUserIDs(query, out totalRecords))
            {
                PersonUser user = GetUser(userID, false) as PersonUser;
                if (user != null)
                    users.Records.Add(user);
            }
            users.TotalRecords = totalRecords;
            users.PageIndex = query.PageIndex;
            users.PageSize = query.PageSize;
            return users;
        }

        #endregion

        #region Update

        /// <summary>
        /// 保存用户（个人空间）的主题与皮肤
        /// </summary>
        public static void UpdateThemeAppearance(User user)
        {
            UserDataProvider.Instance().UpdateThemeAppearance(user);
            // Removing the cached copy after the write makes the next GetUser in this request load
            // from the provider again.
            RemoveCachedUser(user);
        }

        /// <summary>
        /// 保存用户的存储空间配额与已用空间
        /// </summary>
        public static void UpdateDatabaseQuotaUsed(User user)
        {
            UserDataProvider.Instance().UpdateDatabaseQuota(user);
            RemoveCachedUser(user);
        }

        private static void RemoveCachedUser(User user)
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
                return;
            context.Items.Remove(UserCacheKeyPrefix + user.UserID);
            if (!string.IsNullOrEmpty(user.UserName))
                context.Items.Remove(UserCacheKeyPrefix + user.UserName.ToLowerInvariant());
        }

        #endregion

        #region Create and Valid

        /// <summary>
        /// 创建用户，成功后引发全局事件 AfterUserChange（ObjectState.Create）
        /// </summary>
        public static CreateUserStatuses CreateUser(User user, string password)
        {
            if (string.IsNullOrEmpty(user.UserName) || string.IsNullOrEmpty(password))
                return CreateUserStatuses.InvalidUserNameOrPassword;
            // Checked without the cache; the provider's return of 0 for an existing name is tested
            // again below, covering a name taken between this check and the insert.
            if (GetUser(user.UserName, false) != null)
                return CreateUserStatuses.DuplicateUserName;

            if (string.IsNullOrEmpty(user.DisplayName))
                user.DisplayName = user.UserName;
            if (string.IsNullOrEmpty(user.Language))
                user.Language = SiteSettingsManager.GetSiteSettings().Language;
            user.Password = EncryptPassword(password);
            user.IsActivated = true;
            user.CreateDate = DateTime.Now;
            user.LastActivity = user.CreateDate;

            user.UserID = UserDataProvider.Instance().CreateUser(user);
            // A result of 0 or less means the name was already in use, so it maps to
            // DuplicateUserName and no AfterUserChange event is raised.
            if (user.UserID <= 0)
                return CreateUserStatuses.DuplicateUserName;

            GlobalEventManager.Instance().ExecuteAfterUserChange(user, ObjectState.Create);
            return CreateUserStatuses.Created;
        }

        /// <summary>
        /// 验证用户名与密码
        /// </summary>
        public static LoginUserStatuses ValidUser(string userName, string password)
        {
            User user = GetUser(userName, false);
            // A missing user, a null password and a wrong password all give the same
            // InvalidCredentials; banned and activation states are only checked after the password
            // matches.
            if (user == null || password == null || user.Password != EncryptPassword(password))
                return LoginUserStatuses.InvalidCredentials;
            if (user.IsBanned)
                return LoginUserStatuses.Banned;
            if (!user.IsActivated)
                return LoginUserStatuses.NotActivated;
            return LoginUserStatuses.Successful;
        }

        /// <summary>
        /// 密码散列：MD5，十六进制大写（与安装脚本中管理员的初始密码一致）
        /// </summary>
        private static string EncryptPassword(string password)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder hash = new StringBuilder();
                // Hashes the UTF-8 bytes and writes each of the 16 digest bytes as two uppercase
                // hex digits, giving 32 characters; stored passwords are compared with this exact
                // text, so changing case or encoding would stop existing passwords from matching.
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(password)))
                    hash.Append(b.ToString("X2"));
                return hash.ToString();
            }
        }

        #endregion
    }
}
