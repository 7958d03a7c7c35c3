/*
 * Static entry points for notice data: item lookups go to the process-wide cache in
 * NoticeSettingsManager, while each user-settings call goes straight to ServiceDataProvider.
 */
namespace DalroNia.Common
{
    /// <summary>
    /// 提醒：提醒项与用户的提醒设置
    /// </summary>
    public static class Notices
    {
        /// <summary>
        /// 获取提醒项，不存在时返回null
        /// </summary>
        public static NoticeItem GetNoticeItem(string itemKey)
        {
            return NoticeSettingsManager.GetNoticeItem(itemKey);
        }

        /// <summary>
        /// 获取用户的提醒设置
        /// </summary>
        public static UserNoticeSettings GetUserNoticeSettings(int userID)
        {
            return ServiceDataProvider.Instance().GetUserNoticeSettings(userID);
        }
    }
}
