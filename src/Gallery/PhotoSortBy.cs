/*
 * Photo sort orders over the values 0 to 4, each with several names; for example, MostRecent,
 * CreatedDate, DateCreated and CreatedTime all equal 1.
 */
namespace DalroNia.Gallery {
	using DalroNia.Common;
	using DalroNia.Configuration;
	using DalroNia.Caching;
	
	public enum PhotoSortBy
	{
		StickyAndMostRecent = 0,
		MostRecent = 1,
		TotalReplies = 2,
		TotalViews = 3,
		RatingSum = 4,
		/// <summary>
		/// Because names share values, Enum.ToString on a shared value may return any one of its
		/// names.
		/// </summary>
		LastModified = 0,
		CreatedDate = 1,
		DateCreated = 1,
		CreatedTime = 1,
		TotalComments = 2,
		ViewCount = 3,
		Rating = 4,
	}

}
