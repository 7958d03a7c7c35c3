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

        /// <summary>
        /// 审核状态是否在应用公开显示的范围内
        /// </summary>
        public static bool IsInAllowScope(AuditingStatuses auditingStatus, int applicationID)
        {
            int status = (int)auditingStatus;
            switch (Applications.GetApplication(applicationID).AuditingStatusForPublicDisplay)
            {
                case AuditingStatusesForDisplay.All:
                    return true;
                case AuditingStatusesForDisplay.PassedOrPendingApproval:
                    return status >= (int)AuditingStatuses.Pending;
                case AuditingStatusesForDisplay.AllAllowedEx:
                    return status >= (int)AuditingStatuses.Edited;
                default:
                    return auditingStatus == AuditingStatuses.Passed;
            }
        }

        /// <summary>
        /// 审核状态变化引起的积分变化：由未通过变为通过时增加，由通过变为未通过时扣除，否则为null
        /// </summary>
        public static UserPointDirection? ResolvePointChangeStatus(AuditingStatuses oldStatus, AuditingStatuses newStatus)
        {
            if (oldStatus != AuditingStatuses.Passed && newStatus == AuditingStatuses.Passed)
                return UserPointDirection.Increment;
            if (oldStatus == AuditingStatuses.Passed && newStatus != AuditingStatuses.Passed)
                return UserPointDirection.Reduction;
            return null;
        }
    }
}
