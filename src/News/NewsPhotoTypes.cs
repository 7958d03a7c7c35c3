/*
 * Photo kinds with explicit values 1, 2, 3 and 8.
 */
namespace DalroNia.News
{
    public enum NewsPhotoTypes
	{
        Title = 1,
        BigNews = 2,
        Slide = 3,
		Original = 8
	}
}
