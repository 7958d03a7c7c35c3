/*
 * Extension methods on UserCookie that remember, per section group, which list mode a user chose
 * for forum sections. Each group gets its own cookie entry under a prefixed key.
 */
using System.Web;
using DalroNia.Common;
using DalroNia.Utils;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛用户Cookie操作
    /// </summary>
    public static class ForumUserCookie
    {
        /// <summary>
        /// The group ID is appended to this prefix, so group 5 uses the key
        /// "ForumSectionListMode:5".
        /// </summary>
        private static readonly string ForumSectionListModeCookieKey = "ForumSectionListMode:";


        /// <summary>
        /// 保存论坛板块列表浏览模式
        /// </summary>
        /// <param name="userCookieObject">UserCookie实例</param>
        /// <param name="summary">是否摘要模式：1-摘要，0-平铺模式</param>
        /// <param name="groupID">板块组ID</param>
        public static void SaveForumSectionsListMode(this UserCookie userCookieObject, int summary, int groupID)
        {
            // When there is no cookie, nothing is saved and nothing is thrown.
            if (userCookieObject.Cookie != null)
            {
                userCookieObject.Cookie[ForumSectionListModeCookieKey + groupID] = summary.ToString();
                userCookieObject.WriteCookie();
            }
        }

        /// <summary>
        /// 获取论坛板块列表模式
        /// </summary>
        /// <param name="userCookieObject">UserCookie实例</param>
        /// <param name="groupID">板块组ID</param>
        /// <returns>0:列表模式</returns>
        public static int GetForumSectionListMode(this UserCookie userCookieObject, int groupID)
        {
            // Falls back to 0 when there is no cookie, no entry, or text that int.Parse rejects
            // (including overflow). The empty catch swallows the error and leaves mode unchanged.
            int mode = 0;
            if (userCookieObject.Cookie != null)
            {
                string modeString = userCookieObject.Cookie[ForumSectionListModeCookieKey + groupID];
                if (!string.IsNullOrEmpty(modeString))
                {
                    try
                    {
                        mode = int.Parse(modeString);
                    }
                    catch
                    {
                    }
                }
            }

            return mode;
        }

       
    }
}
