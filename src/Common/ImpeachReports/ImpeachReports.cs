/*
 * Passes report administration straight to MessageDataProvider, which does the paging, ordering
 * and storage.
 */
using System.Collections.Generic;

namespace DalroNia.Common
{
    /// <summary>
    /// 举报
    /// </summary>
    public static class ImpeachReports
    {
        /// <summary>
        /// 分页获取举报；completedFirst 为null时按举报时间倒序，否则已处理的排在前（true）或后（false）
        /// </summary>
        public static PagingDataSet<ImpeachReport> GetImpeachReports(bool? completedFirst, int pageSize, int pageIndex)
        {
            return MessageDataProvider.Instance().GetImpeachReports(completedFirst, pageSize, pageIndex);
        }

        /// <summary>
        /// 删除举报
        /// </summary>
        public static void DeleteImpeachReports(List<int> reportIDs)
        {
            // Deletes one report per provider call. An empty list does nothing, and if a call
            // throws, the reports before it stay deleted.
            foreach (int reportID in reportIDs)
                MessageDataProvider.Instance().DeleteImpeachReport(reportID);
        }

        /// <summary>
        /// 设置举报是否已处理
        /// </summary>
        public static void UpdateImpeachReportStatus(int reportID, bool isCompleted)
        {
            MessageDataProvider.Instance().UpdateImpeachReportStatus(reportID, isCompleted);
        }
    }
}
