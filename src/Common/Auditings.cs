/*
 * Decides whether new content needs auditing, whether a status may be shown publicly, and which
 * way user points move when a status changes; the first two read the current site settings on
 * every call.
 */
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
            // A site degree of 0 or less turns auditing off; otherwise auditing applies only once
            // the site degree reaches the degree the content asks for. Example: site 2 with
            // content 3 gives false.
            if (siteDegree <= 0 || siteDegree < (int)degree)
                return false;

            User user = Users.GetUser(userID, false);
            // An unknown user is audited; a content administrator is not.
            return user == null || !user.IsContentAdministrator;
        }

        /// <summary>
        /// 审核状态是否在应用公开显示的范围内（站点设置的公开显示审核状态）
        /// </summary>
        public static bool IsInAllowScope(AuditingStatuses auditingStatus, int applicationID)
        {
            int scope = (int)SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay;
            if (scope == 0)
                return true;
            // A scope ending in 9 admits only statuses above it, so scope 29 admits 30 but not 29;
            // any other nonzero scope admits only that exact status.
            if (scope % 10 == 9)
                return (int)auditingStatus > scope;
            return (int)auditingStatus == scope;
        }

        /// <summary>
        /// 审核状态变化引起的积分变化方向：由不可见变为可见时增加，由可见变为不可见时扣除，否则为null
        /// </summary>
        public static UserPointDirection? ResolvePointChangeStatus(AuditingStatuses oldStatus, AuditingStatuses newStatus)
        {
            bool wasVisible = oldStatus >= AuditingStatuses.DisplayInTimeLine;
            bool isVisible = newStatus >= AuditingStatuses.DisplayInTimeLine;
            if (!wasVisible && isVisible)
                return UserPointDirection.Increase;
            if (wasVisible && !isVisible)
                return UserPointDirection.Deduction;
            return null;
        }
    }
}
