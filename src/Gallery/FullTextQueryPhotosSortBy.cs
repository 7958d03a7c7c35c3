/*
 * Sort orders for full-text photo queries: only two distinct values exist.
 */
namespace DalroNia.Gallery {
	using DalroNia.Common;
	using DalroNia.Configuration;
	using DalroNia.Caching;
	
	public enum FullTextQueryPhotosSortBy
	{
		Relevance = 0,
		LastUpdatedDate = 1,
		/// <summary>
		/// Empty has the same value as Relevance, and NewestFirst the same as LastUpdatedDate.
		/// </summary>
		Empty = 0,
		NewestFirst = 1,
	}

}
