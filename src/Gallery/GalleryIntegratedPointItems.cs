/*
 * Fixed numeric codes for gallery point items; the values skip 4003.
 */
namespace DalroNia.Gallery {
	using DalroNia.Common;
	using DalroNia.Configuration;
	using DalroNia.Caching;
	
	public enum GalleryIntegratedPointItems
	{
		PhotoCount = 4001,
		CommentCount = 4002,
		TotalViews = 4004,
	}

}
