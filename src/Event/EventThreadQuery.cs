/*
 * Holds the search criteria for event listings and renders them into a cache key. The criteria are
 * set directly or read from a request's query string by ConvertFromQueryString. The defaults
 * select published, public events sorted by start time ascending, with the auditing filter taken
 * from site settings when the object is created. Integer IDs of -1 and null flags mean no filter.
 */
using System;
using System.Web;
using DalroNia.Utils;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Event
{
	/// <summary>
	/// These integers are what the SortBy query-string parameter carries; SortBy=2 selects
	/// MemberCount.
	/// </summary>
	public enum SortEventsBy : int
	{
		LastModified = 1,
		MemberCount = 2,
		PostCount = 3,
		HitTimes = 4,
		PhotoCount = 5,
		StartTime = 6
	}
	public class EventThreadQuery
	{
        public int SiteCategoryID = -1;
        public bool IncludeCategoryDescendant = true;
        public int UserID = -1;
		public int ActorUserID = -1;
		public int ClubID = -1;
		public bool? IsClubEvent = null;
		public int AreaID = -1;
		public bool IncludeAreaDescendant = true;
		
		public bool? IsPublic = true;
		public AuditingStatusesForDisplay? AuditingStatusForDisplay = SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay;
		public PayType? EventPayType = null;
		public bool? IsEssential = null;
		public EventStatuses? Status = EventStatuses.Published;
		private string eventNameFilter = string.Empty;
		public string EventNameFilter
		{
			get { return StringUtils.StripSQLInjection(eventNameFilter); }
			set { eventNameFilter = value; }
		}
		public DateTime? StartTime = null;
		public DateTime? EndTime = null;

		public SortEventsBy SortBy = SortEventsBy.StartTime;
		public SortOrder SortOrder = SortOrder.Ascending;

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

		/// <summary>
		/// Only parameters that are present and non-empty overwrite fields. The exceptions are
		/// IsClubEvent, IsPublic, IsEssential and Status, which reset to null when their parameter
		/// is missing, dropping defaults such as IsPublic = true and Status = Published.
		/// </summary>
		public void ConvertFromQueryString(HttpRequestBase request)
		{
			if (!string.IsNullOrEmpty(request.QueryString["SortBy"]))
			{
				int sortBy = -1;
				int.TryParse(request.QueryString["SortBy"], out sortBy);
				// A negative number keeps the current sort field.
				if (sortBy > -1)
					this.SortBy = (SortEventsBy)sortBy;
			}
			if (!string.IsNullOrEmpty(request.QueryString["SortOrder"]))
			{
				int sortOrder = -1;
				int.TryParse(request.QueryString["SortOrder"], out sortOrder);
				if (sortOrder > -1)
					this.SortOrder = (SortOrder)sortOrder;
			}
            if (!string.IsNullOrEmpty(request.QueryString["Keyword"]))
			{
                // Goes through the property, so the raw keyword is stored and the stripping
                // happens each time EventNameFilter is read.
                this.EventNameFilter = request.QueryString["Keyword"];
			}

			if (!string.IsNullOrEmpty(request.QueryString["StartTime"]))
			{
				DateTime startTime = DateTime.Now;
				DateTime.TryParse(request.QueryString["StartTime"], out startTime);
				this.StartTime = startTime;
			}
			if (!string.IsNullOrEmpty(request.QueryString["EndTime"]))
			{
				DateTime endTime = DateTime.Now.AddMonths(3);
				DateTime.TryParse(request.QueryString["EndTime"], out endTime);
				this.EndTime = endTime;
			}
			

			// TryParse writes straight into the field, so a value that is not a number leaves 0
			// there instead of the -1 default. The same holds for the ID parameters below.
			if(!string.IsNullOrEmpty(request.QueryString["SiteCategoryID"]))
				int.TryParse(request.QueryString["SiteCategoryID"], out this.SiteCategoryID);

			
			if(!string.IsNullOrEmpty(request.QueryString["UserID"]))
				int.TryParse(request.QueryString["UserID"], out this.UserID);

			if(!string.IsNullOrEmpty(request.QueryString["ActorUserID"]))
				int.TryParse(request.QueryString["ActorUserID"], out this.ActorUserID);

			if(!string.IsNullOrEmpty(request.QueryString["ClubID"]))
				int.TryParse(request.QueryString["ClubID"], out this.ClubID);

			if(!string.IsNullOrEmpty(request.QueryString["AreaID"]))
				int.TryParse(request.QueryString["AreaID"], out this.AreaID);

			if (!string.IsNullOrEmpty(request.QueryString["IsClubEvent"]))
			{
				bool isClubEvent = false;
				// A value that is not a bool, such as "yes", makes TryParse output false, so the
				// filter becomes false rather than null.
				bool.TryParse(request.QueryString["IsClubEvent"], out isClubEvent);
				this.IsClubEvent = isClubEvent;
			}
			else
				this.IsClubEvent = null;

			if (!string.IsNullOrEmpty(request.QueryString["IsPublic"]))
			{
				bool isPublic = false;
				bool.TryParse(request.QueryString["IsPublic"], out isPublic);
				this.IsPublic = isPublic;
			}
			else
				this.IsPublic = null;

			if (!string.IsNullOrEmpty(request.QueryString["AuditingStatusForDisplay"]))
			{
				int statusesForDisplay = -1;
				int.TryParse(request.QueryString["AuditingStatusForDisplay"], out statusesForDisplay);
				if (statusesForDisplay > -1)
					this.AuditingStatusForDisplay = (AuditingStatusesForDisplay)statusesForDisplay;
			}

            if (!String.IsNullOrEmpty(request.QueryString["EventPayType"]))
            {
				int eventPayTypeValue = -1;
				int.TryParse(request.QueryString["EventPayType"], out eventPayTypeValue);
				if (eventPayTypeValue > -1)
                    this.EventPayType = (PayType)eventPayTypeValue;
            }                       

            if(!string.IsNullOrEmpty(request.QueryString["IsEssential"]))
			{
				bool isEssential = false;
				bool.TryParse(request.QueryString["IsEssential"], out isEssential);
				this.IsEssential = isEssential;
			}
			else
				this.IsEssential = null;

            if (!string.IsNullOrEmpty(request.QueryString["Status"]))
			{
				int status = -1;
				int.TryParse(request.QueryString["Status"], out status);
				// A negative number sets Status to null, the same as leaving the parameter out.
				if (status > -1)
					this.Status = (EventStatuses)status;
				else
					this.Status = null;
			}
			else
				this.Status = null;
			// A value that is not a number gives 0, which the PageIndex getter reads back as 1.
			if (!string.IsNullOrEmpty(request.QueryString["PageIndex"]))
			{
				int pageIndex = 1;
				int.TryParse(request.QueryString["PageIndex"], out pageIndex);
				this.PageIndex = pageIndex;
			}
		}

		//Generate the cache key based on the search criteria.
		public string CacheKey
		{
			get
			{
				// Nullable fields with no value appear as empty text, and enums appear as their
				// integer values. The name filter uses the raw eventNameFilter field, not the
				// stripped property.
				string cacheKey = "EventThreads::SponsorUserID:{0}-SiteCategoryID:{1}-IncludeCategoryDescendant:{2}-ActorUserID:{3}-ClubID:{4}-IsClubEvent:{5}-AreaID:{6}-IncludeAreaDescendant:{7}-IsPublic:{8}-AuditingStatusForDisplay:{9}-EventPayType:{10}-IsEssential:{11}-Status:{12}-EventNameFilter:{13}-StartTime:{14}-EndTime:{15}-SortBy:{16}-SortOrder:{17}-PageIndex:{18}-PageSize:{19}-EnablePaging:{20}-MaxRecords:{21}";
                return string.Format(
					cacheKey,
					this.UserID,
                    this.SiteCategoryID,
                    this.IncludeCategoryDescendant,
					this.ActorUserID,
					this.ClubID,
					this.IsClubEvent,
					this.AreaID,
					this.IncludeAreaDescendant,
					this.IsPublic.HasValue? this.IsPublic.Value.ToString():string.Empty,
					this.AuditingStatusForDisplay,
					this.EventPayType.HasValue? ((int)this.EventPayType.Value).ToString() : string.Empty,
					this.IsEssential,
					this.Status.HasValue? ((int)this.Status.Value).ToString() : string.Empty,
					this.eventNameFilter,
					this.StartTime.HasValue? this.StartTime.Value.ToString():string.Empty,
					this.EndTime.HasValue? this.EndTime.Value.ToString() : string.Empty,
					(int)this.SortBy,
					(int)this.SortOrder,
					this.PageIndex,
					this.PageSize,
					this.EnablePaging,
					this.MaxRecords
					);				
			}
		}
	}
}
