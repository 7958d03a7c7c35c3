/*
 * Gallery post kinds with fixed, non-sequential codes that are not in declaration order.
 */
namespace DalroNia.Gallery {
	using DalroNia.Common;
	using DalroNia.Configuration;
	using DalroNia.Caching;
	
	public enum GalleryPostType
	{
		Comment = 1,
		Image = 64,
		Trackback = 8,
	}

}
