/*
 * Looks up notice items by key from a static dictionary that is filled from ServiceDataProvider on
 * the first lookup and then kept for the life of the process.
 */
using System.Collections.Generic;

namespace DalroNia.Common
{
    /// <summary>
    /// 提醒设置：提醒项
    /// </summary>
    public static class NoticeSettingsManager
    {
        private static Dictionary<string, NoticeItem> items = null;

        /// <summary>
        /// 获取提醒项，不存在时返回null
        /// </summary>
        public static NoticeItem GetNoticeItem(string itemKey)
        {
            if (items == null)
            {
                // The table is built in a local dictionary and only then stored in the field, so
                // other callers see either null or the full set; a repeated key keeps the last
                // item returned.
                Dictionary<string, NoticeItem> loaded = new Dictionary<string, NoticeItem>();
                foreach (NoticeItem item in ServiceDataProvider.Instance().GetNoticeItems())
                    loaded[item.ItemKey] = item;
                items = loaded;
            }
            NoticeItem result;
            return items.TryGetValue(itemKey, out result) ? result : null;
        }
    }
}
