/*
 * Declares what a club application commend manager offers, generic over commend and query
 * subtypes: change, mark essential or top, fetch one, fetch pages optionally cached.
 */
using DalroNia.Framework;
using DalroNia.Common;

namespace DalroNia.Club
{
    public interface IClubApplicationCommendManager<T, U>
        where T : ClubApplicationCommend
        where U : ClubApplicationCommendQuery
    {
        /// <summary>
        /// 推荐帖子到俱乐部
        /// </summary>
        void OperateThreadToClub(T entity, DataProviderAction action);
        void SetEssential(T entity);
        void SetTop(T entity);

        T GetCommendedThread(int commendID);

        PagingDataSet<T> GetCommendedThreads(U query, bool cacheable);
    }
}
