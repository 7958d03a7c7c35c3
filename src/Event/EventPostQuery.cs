/*
 * Holds the criteria for listing an event's posts and builds a cache key from them. The auditing
 * filter takes its default from the site's public-display setting when the object is created.
 */
using DalroNia.Utils;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Event
{
	public class EventPostQuery
	{
		public int EventID = -1;
		public int UserID = -1;
        public AuditingStatusesForDisplay? AuditingStatusForDisplay = SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay;

		private string bodyKeywords = string.Empty;
		public string BodyKeywords
		{
			// Every read passes the stored text through StringUtils.StripSQLInjection, while the
			// setter keeps the raw value.
			get { return StringUtils.StripSQLInjection(bodyKeywords); }
            set {bodyKeywords = value;}
		}

		private int pageIndex = 1;
		/// <summary>
		/// PageIndex的开始值必须为1
		/// </summary>
		public int PageIndex
		{
			get
			{
				if (pageIndex < 1)
					return 1;
				else
					return pageIndex;
			}
            set { pageIndex = value; }
		}

		public int PageSize = 20;
		public bool EnablePaging = true;
		public int MaxRecords = -1;

		public SortOrder SortOrder = SortOrder.Descending;

		//Generate the cache key based on the search criteria.
		public string CacheKey
		{
			get
			{
				string cacheKey = "EventPosts::EventID:{0}-UserID:{1}-AuditingStatusForDisplay:{2}-BodyKeywords:{3}-PageIndex:{4}-PageSize:{5}-EnablePaging:{6}-MaxRecords:{7}-SortOrder:{8}";
				// Every criterion goes into the key, including the processed keywords and the
				// nullable auditing filter, which is written as empty text when null. Queries that
				// differ in any field are therefore cached separately.
				return string.Format(
					cacheKey,
					this.EventID,
					this.UserID,
                    this.AuditingStatusForDisplay,
					this.BodyKeywords,
					this.PageIndex,
					this.PageSize,
					this.EnablePaging,
					this.MaxRecords,
					this.SortOrder
					);				
			}
		}

	}
}
