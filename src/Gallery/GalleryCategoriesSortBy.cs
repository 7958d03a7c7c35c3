/*
 * Sort orders for gallery categories, where each criterion takes an even value and its Desc
 * variant takes the next odd value.
 */
namespace DalroNia.Gallery {
	using DalroNia.Common;
	using DalroNia.Configuration;
	using DalroNia.Caching;
	
	public enum GalleryCategoriesSortBy
	{
		Name = 0,
		NameDesc = 1,
		MostRecentPostDate = 2,
		MostRecentPostDateDesc = 3,
		TotalThreads = 4,
		TotalThreadsDesc = 5,
	}

}
