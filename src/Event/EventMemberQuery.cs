/*
 * Holds the criteria for listing an event's members, where -1 IDs and null flags mean no filter,
 * and turns them into a cache key.
 */
namespace DalroNia.Event
{
	public class EventMemberQuery
	{
		public int EventID = -1;
		public bool? IsApproved = null;
		public bool? IsManager = null;
		public int UserID = -1;

		private int pageIndex = 1;
		/// <summary>
		/// PageIndex的开始值必须为1
		/// </summary>
		public int PageIndex
		{
			get
			{
				// Any stored value below 1, such as 0 or -5, reads as 1, so lookups always see a
				// one-based page.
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

		//Generate the cache key based on the search criteria.
		public string CacheKey
		{
			get
			{
				string cacheKey = "EventMembers::EventID:{0}-IsApproved:{1}-IsManager:{2}-UserID:{3}-PageIndex:{4}-PageSize:{5}-EnablePaging:{6}-MaxRecords:{7}";
				// Null flags are written as empty text, so an unset flag and false give different
				// keys.
				return string.Format(
					cacheKey,
					this.EventID,
					this.IsApproved.HasValue ? this.IsApproved.Value.ToString() : string.Empty,
					this.IsManager.HasValue ? this.IsManager.Value.ToString() : string.Empty,
					this.UserID,
					this.PageIndex,
					this.PageSize,
					this.EnablePaging,
					this.MaxRecords
					);				
			}
		}
	}
}
