/*
 * Event search criteria. Most defaults mean no filter (empty strings, -1); the exceptions are
 * IsPublic, which starts as true, and the sort, which defaults to newest first by creation date.
 * ConvertFromQueryString overwrites a field only when the matching query string value is present
 * and, for numbers, parses as an integer. SqlEventDataProvider passes every field to the search
 * procedure.
 */
using System;
using System.Web;
using DalroNia.Common;

namespace DalroNia.Event
{
    /// <summary>
    /// 活动的查询条件（后台管理与搜索）
    /// </summary>
    public class EventThreadFullQuery
    {
        /// <summary>
        /// 活动名称关键字
        /// </summary>
        public string Keyword = string.Empty;
        public int SiteCategoryID = -1;
        public string AreaCode = string.Empty;
        /// <summary>
        /// 发起人UserID（小于等于0为不限）
        /// </summary>
        public int UserID = -1;
        /// <summary>
        /// 活动状态（小于等于0为不限）
        /// </summary>
        public int Status = -1;
        public bool? IsPublic = true;
        public AuditingStatusesForDisplay? AuditingStatusForDisplay = null;
        public EventThreadSortBy SortBy = EventThreadSortBy.DateCreated;
        public SortOrder SortOrder = SortOrder.Descending;

        /// <summary>
        /// 从查询字符串读取条件
        /// </summary>
        public void ConvertFromQueryString(HttpRequestBase request)
        {
            int value;
            // An empty or missing Keyword leaves the current value in place instead of clearing
            // it.
            if (!string.IsNullOrEmpty(request.QueryString["Keyword"]))
                Keyword = request.QueryString["Keyword"];
            // TryParse fails on a missing key or non-numeric text and leaves the default: "abc"
            // keeps SiteCategoryID at -1.
            if (int.TryParse(request.QueryString["SiteCategoryID"], out value))
                SiteCategoryID = value;
            if (!string.IsNullOrEmpty(request.QueryString["AreaCode"]))
                AreaCode = request.QueryString["AreaCode"];
            if (int.TryParse(request.QueryString["UserID"], out value))
                UserID = value;
            if (int.TryParse(request.QueryString["Status"], out value))
                Status = value;
            // The parsed integer becomes the enum member with that underlying value.
            if (int.TryParse(request.QueryString["SortBy"], out value))
                SortBy = (EventThreadSortBy)value;
            if (int.TryParse(request.QueryString["SortOrder"], out value))
                SortOrder = (SortOrder)value;
        }
    }
}
