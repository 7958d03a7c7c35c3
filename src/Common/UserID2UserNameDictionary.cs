/*
 * Looks up a user by ID and returns the user name, or an empty string when no user is returned.
 */
namespace DalroNia.Common
{
    /// <summary>
    /// 由用户ID获取用户名
    /// </summary>
    public static class UserID2UserNameDictionary
    {
        /// <summary>
        /// 用户名；用户不存在时返回空字符串
        /// </summary>
        public static string GetUserName(int userID)
        {
            User user = Users.GetUser(userID, false);
            return user == null ? string.Empty : user.UserName;
        }
    }
}
