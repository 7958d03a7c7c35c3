/*
 * Picture browsing modes (thumbnail, details or slideshow), numbered 0 to 2.
 */
namespace DalroNia.Gallery {
	using DalroNia.Common;
	using DalroNia.Configuration;
	using DalroNia.Caching;
	
	public enum PictureBrowseType
	{
		Thumbnail = 0,
		Details = 1,
		Slideshow = 2,
	}

}
