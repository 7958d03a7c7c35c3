/*
 * Selects whether an RSS feed covers categories (0) or pictures (1).
 */
namespace DalroNia.Gallery {
	using DalroNia.Common;
	using DalroNia.Configuration;
	using DalroNia.Caching;
	
	public enum RssType
	{
		Categories = 0,
		Pictures = 1,
	}

}
