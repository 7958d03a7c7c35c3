/*
 * Image size variants for gallery pictures, with non-sequential codes.
 */
namespace DalroNia.Gallery {
	using DalroNia.Common;
	using DalroNia.Configuration;
	using DalroNia.Caching;
	
	public enum GalleryImageType
	{
		Icon = 1,
		Thumbnail = 2,
		SecondaryThumbnail = 3,
		Slideshow = 4,
		Details = 5,
		Large = 6,
		Original = 7,
		ChannelSlideshow = 11,
		/// <summary>
		/// TinyView has the same value as Thumbnail (2), and FullView the same as Large (6).
		/// </summary>
		TinyView = 2,
		FullView = 6,
	}

}
