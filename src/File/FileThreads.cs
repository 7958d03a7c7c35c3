/*
 * A business-layer facade for reading file threads. Each method forwards its arguments unchanged
 * to the shared FileDataProvider instance and returns that result, so all filtering and paging
 * happen in the provider.
 */
using DalroNia.Common;

namespace DalroNia.File
{
    /// <summary>
    /// 文件的业务逻辑
    /// </summary>
    public static class FileThreads
    {
        /// <summary>
        /// 获取文件
        /// </summary>
        public static FileThread GetThread(int threadID)
        {
            return FileDataProvider.Instance().GetThread(threadID);
        }

        /// <summary>
        /// 按查询条件获取文件
        /// </summary>
        public static PagingDataSet<FileThread> GetThreads(FileThreadQuery query)
        {
            return FileDataProvider.Instance().GetThreads(query);
        }

        /// <summary>
        /// 后台获取文件
        /// </summary>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="pageIndex">页码（从1开始）</param>
        /// <param name="auditingStatusForDisplay">审核状态（null为全部）</param>
        /// <param name="userID">上传者UserID（小于等于0为全部）</param>
        /// <param name="keywords">标题关键字</param>
        public static PagingDataSet<FileThread> GetThreadsForAdmin(int pageSize, int pageIndex, AuditingStatusesForDisplay? auditingStatusForDisplay, int userID, string keywords)
        {
            // Nothing is checked here. The page index starting at 1 and the meanings of a null
            // status and a non-positive userID are passed through for the provider to interpret.
            return FileDataProvider.Instance().GetThreadsForAdmin(pageSize, pageIndex, auditingStatusForDisplay, userID, keywords);
        }
    }
}
