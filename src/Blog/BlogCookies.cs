/*
 * Stores two per-visitor blog settings in the user cookie: which password-protected threads the
 * visitor has unlocked, and whether thread lists show summaries. Unlocked threads are kept in one
 * encrypted value made of "|"-separated entries, each written as "threadID,escapedPassword".
 * Saving appends an entry. Checking decrypts and parses the entries, then validates the stored
 * password against the thread's current password. Writes happen only when the cookie object is
 * present, and each change is persisted with WriteCookie.
 */
using System;
using System.Collections.Generic;
using DalroNia.Web;
using DalroNia.Common;
using DalroNia.Utils;

namespace DalroNia.Blog
{
	public static class BlogUserCookie
	{
        private static readonly string BlogThreadsListModeCookieKey = "BlogThreasListMode";
        private static readonly char BlogCookieKeyValueSeparator = ',';
        private static readonly char BlogCookieContentSeparator = '|';
        private static readonly string AuthorizedBlogThreadCookieKey = "AuthorizedBlogThreads";

        /// <summary>
        /// The append is skipped when the thread already validates, so repeat unlocks do not grow
        /// the cookie. The password is URI-escaped so that a "," or "|" inside it cannot break the
        /// entry format. For example, thread 12 with password "a|b" appends "|12,a%7Cb". An empty
        /// first value leaves a leading "|", which RemoveEmptyEntries drops when reading.
        /// </summary>
        public static void SaveAuthorizedBlogThreadIDs(this UserCookie userCookieObject, int threadID, string password)
        {
            if (AuthorizeBlogThreadID(userCookieObject, threadID)) return;

            if (userCookieObject.Cookie != null)
            {
                string authorizedIDs = EncryptManager.DecryptTokenForInviteFriend(userCookieObject.Cookie[AuthorizedBlogThreadCookieKey]);

                userCookieObject.Cookie[AuthorizedBlogThreadCookieKey] = EncryptManager.EncryptTokenForInviteFriend(
                        String.Format("{0}{1}{2},{3}", authorizedIDs, BlogCookieContentSeparator, threadID.ToString(), Uri.EscapeDataString(password ?? String.Empty)));

                userCookieObject.WriteCookie();
            }
        }

        /// <summary>
        /// Returns false when there is no cookie or no such thread. A later entry for the same ID
        /// overwrites an earlier one. Entries with a non-positive or unparsable ID, or with an
        /// empty password part, are ignored. Because the stored password is checked against the
        /// thread's current password, changing that password makes earlier unlocks fail.
        /// </summary>
        public static bool AuthorizeBlogThreadID(this UserCookie userCookieObject, int threadID)
        {
            if (userCookieObject.Cookie == null) return false;

            BlogThread thread = BlogThreads.GetThread(threadID, null, true);
            if (thread == null) return false;

            string authorizedIDCookie = EncryptManager.DecryptTokenForInviteFriend(userCookieObject.Cookie[AuthorizedBlogThreadCookieKey]);
            if (!string.IsNullOrEmpty(authorizedIDCookie))
            {
                string[] ids = authorizedIDCookie.Split(new char[] { BlogCookieContentSeparator }, StringSplitOptions.RemoveEmptyEntries);

                if (ids != null && ids.Length > 0)
                {
                    Dictionary<int, string> ls = new Dictionary<int, string>();
                    foreach(string id in ids)
                    {
                        string[] kv = id.Split(new char[]{ BlogCookieKeyValueSeparator}, StringSplitOptions.RemoveEmptyEntries);
                        if (kv != null && kv.Length > 1)
                        {
                            int temp = 0;
                            Int32.TryParse(kv[0], out temp);

                            if(temp > 0)
                                ls[temp] = Uri.UnescapeDataString(kv[1]);
                        }
                    }

                    return ls.ContainsKey(threadID) && BlogThreads.ValidPrivacyPassword(ls[threadID], thread.Password);
                }
            }

            return false;
        }

        public static void SaveBlogThreadsListMode(this UserCookie userCookieObject, bool summary)
        {
            if (userCookieObject.Cookie != null)
            {
                userCookieObject.Cookie[BlogThreadsListModeCookieKey] = summary.ToString();
                userCookieObject.WriteCookie();
            }
        }

        /// <summary>
        /// Defaults to true (summary mode) when there is no cookie, no value, or a value that
        /// Boolean.Parse rejects.
        /// </summary>
        public static bool GetBlogThreadListsMode(this UserCookie userCookieObject)
        {
            bool result = true;

            if (userCookieObject.Cookie != null)
            {
                string mode = userCookieObject.Cookie[BlogThreadsListModeCookieKey];
                if (!String.IsNullOrEmpty(mode))
                {
                    try
                    {
                        result = Boolean.Parse(mode);
                    }
                    catch
                    { }
                }
            }

            return result;
        }
    }
}
