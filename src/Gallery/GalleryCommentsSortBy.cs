/*
 * Sort order for gallery comments: all three names share value 1, so they are interchangeable.
 */
namespace DalroNia.Gallery {
	using DalroNia.Common;
	using DalroNia.Configuration;
	using DalroNia.Caching;
	
	public enum GalleryCommentsSortBy
	{
		PostDate = 1,
		DateCreated = 1,
		CreatedTime = 1,
	}

}
