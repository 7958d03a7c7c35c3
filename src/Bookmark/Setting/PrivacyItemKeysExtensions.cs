/*
 * Adds the bookmark application's privacy key to PrivacyItemKeys as one fixed string.
 */
using DalroNia.Configuration;

namespace DalroNia.Bookmark
{
    public static class PrivacyItemKeysExtensions
    {
        #region PrivacyItemKeys扩展方法
        public static string Application_Bookmark(this PrivacyItemKeys privacyItemKeys)
        {
            return "Application_Bookmark";
        }
        #endregion
    }
}
