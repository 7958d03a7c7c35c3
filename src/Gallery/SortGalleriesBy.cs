/*
 * Gallery sort criteria with non-sequential codes; HitTimes and AlltimeViewTimes both equal 12, so
 * they are interchangeable.
 */
namespace DalroNia.Gallery {
	using DalroNia.Common;
	using DalroNia.Configuration;
	using DalroNia.Caching;
	
	public enum SortGalleriesBy
	{
		CreateDate = 1,
		Points = 2,
		PictureCount = 3,
		CommentCount = 6,
		WeekHitTimes = 11,
		HitTimes = 12,
		AlltimeViewTimes = 12,
	}

}
