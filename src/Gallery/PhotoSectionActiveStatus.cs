/*
 * Section activity status: IsActive and Actived share value 1 and are interchangeable.
 */
namespace DalroNia.Gallery {
	using DalroNia.Common;
	using DalroNia.Configuration;
	using DalroNia.Caching;
	
	public enum PhotoSectionActiveStatus
	{
		NotActive = 0,
		IsActive = 1,
		Actived = 1,
	}

}
