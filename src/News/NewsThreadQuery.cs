/*
 * Carries the filters, paging and sort settings for listing news threads and builds the cache key
 * from them. Tag name and subject keywords are stored as set, but they pass through
 * StringUtils.StripSQLInjection every time they are read, so the cache key and every caller see
 * the processed form. The auditing filter defaults to the site settings value when the instance is
 * created.
 */
using System;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.News
{
    /// <summary>
    /// 用于检索新闻主题帖的数据查询对象，包含用于新闻主题数据查询的必要数据字段
    /// </summary>
    public class NewsThreadQuery
    {
        //板块编号
        public int SectionID = -1;

        //是否包含子板块搜索
        public bool IncludeSectionDescendant = true;

        //用户编号
        public int UserID = -1;

        //审核状态
        public AuditingStatusesForDisplay? AuditingStatusForDisplay = SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay;

        //标签名称
        private string tagName = string.Empty;
        public string TagName
        {
            get { return StringUtils.StripSQLInjection(this.tagName); }
            set { this.tagName = value; }
        }

        //主题关键字
        private string subjectKeywords = string.Empty;
        public string SubjectKeywords
        {
            get { return StringUtils.StripSQLInjection(this.subjectKeywords); }
            set { this.subjectKeywords = value; }
        }

        //分页

        private int pageIndex = 1;

        /// <summary>
        /// 获取或设置需要检索的页面索引数
        /// </summary>
        public int PageIndex
        {
            // Values below 1 read as 1, so pages 0 and 1 share a cache key.
            get { return (pageIndex < 1) ? 1 : pageIndex; }
            set { pageIndex = value; }
        }

        public int PageSize = 20;

        public SortOrder SortOrder = SortOrder.Descending;

        public NewThreadsSortBy SortBy = NewThreadsSortBy.PostDate;


        public bool EnablePaging = true;//是否进行分页

        public int MaxRecords = -1;//最大返回数

        /// <summary>
        /// 获取用于缓存新闻列表数据的缓存键
        /// </summary>
        public string CacheKey
        {
            get
            {
                // SortOrder and SortBy are written as integers, a null AuditingStatusForDisplay as
                // an empty string, and the booleans as True or False.
                return String.Format("NewsThreads::SectionID:{0}-IncludeSectionDescendant:{1}-UserID:{2}-AuditingStatusForDisplay:{3}-TagName:{4}-SubjectKeywords:{5}-PI:{6}-PS:{7}-SO:{8}-SB:{9}-EnablePaging:{10}-MaxRecords:{11}"
                    , this.SectionID
                    , this.IncludeSectionDescendant
                    , this.UserID
                    , this.AuditingStatusForDisplay.ToString()
                    , this.TagName
                    , this.SubjectKeywords
                    , this.PageIndex
                    , this.PageSize
                    , (int)this.SortOrder
                    , (int)this.SortBy
                    , this.EnablePaging
                    , this.MaxRecords
                    );
            }
        }

    }
}
