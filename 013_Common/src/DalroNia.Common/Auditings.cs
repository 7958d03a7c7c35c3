using DalroNia.Configuration;

namespace DalroNia.Common
{
    /// <summary>
    /// 内容审核
    /// </summary>
    public static class Auditings
    {
        /// <summary>
        /// 用户发布的内容是否需要审核：站点的审核严格程度达到该内容要求的程度时需要审核，内容管理员发布的不需要
        /// </summary>
        /// <param name="userID">发布者</param>
        /// <param name="itemKey">审核项</param>
        /// <param name="degree">该内容要求的审核严格程度</param>
        public static bool NeedAuditing(int userID, string itemKey, AuditingStrictDegrees degree)
        {
            int siteDegree = SiteSettingsManager.GetSiteSettings().AuditingStrictDegree;
            if (siteDegree <= 0 || siteDegree < (int)degree)
                return false;

            User user = Users.GetUser(userID, false);
            return user == null || !user.IsContentAdministrator;
        }
    }
}
