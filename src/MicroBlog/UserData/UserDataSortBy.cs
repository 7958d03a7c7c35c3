/*
 * Defines four user-data sort choices, numbered explicitly from 0 to 3.
 */
namespace DalroNia.MicroBlog
{
    public enum UserDataSortBy
    {
         /// <summary>
         /// Zero, so an uninitialized value of this enum means DateCreated.
         /// </summary>
         DateCreated = 0
        ,FollowerCount = 1
        ,StageFollowerCount = 2
        ,ThreadCount = 3
    }
}
