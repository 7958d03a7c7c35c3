/*
 * Static read side for blog comments over BlogDataProvider. Single fetches filter out unapproved
 * comments unless the caller asks for them. The paged and top queries first fetch only IDs through
 * BlockPagingID, limited to the site's publicly displayable auditing statuses. GetComments then
 * loads each ID one by one, keeping their order and dropping any comment that fails to load.
 */
using System.Collections.Generic;
using DalroNia.Common;

namespace DalroNia.Blog
{
    /// <summary>
    /// 日志评论的业务逻辑
    /// </summary>
    public static class BlogComments
    {
        /// <summary>
        /// 获取评论
        /// </summary>
        public static BlogComment GetComment(int postID, bool includeUnapproved, bool useCache)
        {
            BlogComment comment = BlogDataProvider.Instance().GetBlogComment(postID);
            // A missing comment returns null either way; an unapproved one returns null only when
            // includeUnapproved is false.
            if (comment != null && !includeUnapproved && !comment.IsApproved)
                return null;
            return comment;
        }

        /// <summary>
        /// 日志的评论（按发表先后分页）
        /// </summary>
        public static PagingDataSet<BlogComment> GetCommentsOfThread(int threadID, int pageIndex, bool useCache)
        {
            BlogSectionConfiguration config = BlogSectionConfiguration.Instance();
            // IDs are capped by PrimaryMaxRecords and paged by CommentsPerPage at the requested
            // page.
            BlockPagingID ids = BlogDataProvider.Instance().GetBlogCommentIDsOfThread(SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay, config.PrimaryMaxRecords, config.CommentsPerPage, pageIndex, threadID);
            PagingDataSet<BlogComment> result = new PagingDataSet<BlogComment>(GetComments(ids.GetAll()));
            result.PageIndex = pageIndex;
            result.PageSize = config.CommentsPerPage;
            // The total comes from the ID query, so a comment that fails to load shortens the page
            // without lowering TotalRecords.
            result.TotalRecords = ids.TotalRecords;
            return result;
        }

        /// <summary>
        /// 用户博客最新的 topNumber 条评论
        /// </summary>
        public static IList<BlogComment> GetTopComments(int ownerUserID, int topNumber)
        {
            // Only approved comments are counted, and topNumber fills both size arguments with
            // page 1, giving at most topNumber IDs.
            BlockPagingID ids = BlogDataProvider.Instance().GetBlogCommentIDs(ownerUserID, ApprovalStatuses.Approved, SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay, false, topNumber, topNumber, 1);
            return GetComments(ids.GetAll());
        }

        private static List<BlogComment> GetComments(List<int> postIDs)
        {
            List<BlogComment> comments = new List<BlogComment>();
            // Costs one provider call per ID.
            foreach (int id in postIDs)
            {
                BlogComment comment = BlogDataProvider.Instance().GetBlogComment(id);
                if (comment != null)
                    comments.Add(comment);
            }
            return comments;
        }
    }
}
