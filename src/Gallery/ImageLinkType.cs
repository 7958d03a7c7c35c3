/*
 * What a gallery image links to, numbered 0 to 2.
 */
namespace DalroNia.Gallery {
	using DalroNia.Common;
	using DalroNia.Configuration;
	using DalroNia.Caching;
	
	public enum ImageLinkType
	{
		Nothing = 0,
		Details = 1,
		Original = 2,
	}

}
