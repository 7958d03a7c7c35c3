using System.Collections.Generic;
using DalroNia.Application;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Club;
using DalroNia.Caching;


namespace DalroNia.Club
{
    /// <summary>
    /// Summary description for ClubCommendManager
    /// </summary>
    public abstract class ClubApplicationCommendManager : IClubApplicationCommendManager<ClubApplicationCommend,ClubApplicationCommendQuery>
    {

        /// <summary>
        /// This static field is shared by every subclass, so all of them use the same manager.
        /// Entries are told apart only by CacheKeyPrefix.
        /// </summary>
        protected static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().ApplicationService());

   

        /// <summary>
        /// Data Provider
        /// </summary>
        /// <value>The data provider.</value>
        public abstract ClubCommendDataProvider DataProvider  {get;}

        /// <summary>
        /// application id that the commend object cares about or is created upon 
        /// </summary>
        /// <value>The application ID.</value>
        public abstract int ApplicationID  { get;}

        /// <summary>
        /// Operate the thread to club (INSERT OR UPDATE)
        /// </summary>
        public void OperateThreadToClub(ClubApplicationCommend entity, DataProviderAction action)
        {
            // One args object is passed to both the Before and the After handlers.
            DalroNia.Common.GlobalEventArgs eventArgs
                = new GlobalEventArgs(ConvertFormDataProviderAction(action), this.ApplicationID);
            //Fire Event
            ClubEvents.BeforeApplicationCommend(entity, eventArgs);
            // Order: Before handlers run, then the write, then After handlers, then cache removal.
            // If the provider throws, neither the After handlers nor the cache removal run.
            DataProvider.OperateApplicationThreadToClub(entity, action);
            ClubEvents.AfterApplicationCommend(entity,eventArgs);
            //remove the commend from cache
            RemoveFromCache(entity);
        }

        /// <summary>
        /// Delete items which a user has commened to the club
        /// </summary>
        /// <param name="itemID"></param>
        /// <param name="commendUserID"></param>
        public void DeleteCommendItemsByItemID(int itemID, int commendUserID)
        {
            // Matching commends are found by thread and commender. The lookup may be answered from
            // the cache.
            ClubApplicationCommendQuery commendedQuery = new ClubApplicationCommendQuery();
            commendedQuery.ThreadID = itemID;
            commendedQuery.CommenderUserID = commendUserID;
            PagingDataSet<ClubApplicationCommend> objectCollection = GetCommendedThreads(commendedQuery, true);
            // Each commend goes through OperateThreadToClub, so events fire and cache entries are
            // cleared once per record.
            foreach (ClubApplicationCommend commend in objectCollection.Records)
            {
                if (commend != null)
                    OperateThreadToClub(commend, DataProviderAction.Delete);

            }
        }

     

        /// <summary>
        /// Essential function for your space.
        /// </summary>
        /// <param name="entity">essential pilot.</param>
        public void SetEssential(ClubApplicationCommend entity)
        {
            // Exactly one flag is set, so handlers act on essential and not sticky. The
            // Before/After commend events are not raised here.
            ClubApplicationCommendSpecialEventArgs eventArgs = new ClubApplicationCommendSpecialEventArgs();
            eventArgs.ApplicationID = ApplicationID;
            eventArgs.IsDealEssential = true;
            eventArgs.IsDealSticky = false;
            ClubEvents.SetClubApplicationCommendSpecial(entity, eventArgs);

            DataProvider.OperateApplicationThreadToClub(entity, DataProviderAction.Update);
            RemoveFromCache(entity);
        }

        /// <summary>
        /// Top function for your space.
        /// </summary>
        /// <param name="entity">top commend.</param> 
        public void SetTop(ClubApplicationCommend entity)
        {
            // This mirrors SetEssential with the flags reversed.
            ClubApplicationCommendSpecialEventArgs eventArgs = new ClubApplicationCommendSpecialEventArgs();
            eventArgs.ApplicationID = ApplicationID;
            eventArgs.IsDealEssential = false;
            eventArgs.IsDealSticky = true;
            ClubEvents.SetClubApplicationCommendSpecial(entity, eventArgs);

            DataProvider.OperateApplicationThreadToClub(entity, DataProviderAction.Update);
            RemoveFromCache(entity);
        }

        /// <summary>
        /// Get the ClubCommend
        /// </summary>
        /// <param name="commendID">The commend ID.</param>
        /// <returns></returns>
        public ClubApplicationCommend GetCommendedThread(int commendID)
        {
            return GetCommendedThread(commendID, true);
        }

        /// <summary>
        /// Get the ClubCommend
        /// </summary>
        /// <param name="commendID">The commend ID.</param>
        /// <param name="cacheable">Get the commend from Cache.</param>
        /// <returns></returns>
        private ClubApplicationCommend GetCommendedThread(int commendID, bool cacheable)
        {
            // When cacheable is false, the cache is neither read nor written.
            ClubApplicationCommend entity = null;
            string cacheKey = ClubCommendCacheKey(commendID);
            if (cacheable)
            {
                entity = CacheManager.Get(cacheKey) as ClubApplicationCommend;
            }
            if (entity == null)
            {
                entity = DataProvider.GetApplicationCommend(commendID);
                if (cacheable)
                {
                    // A null from the provider is not cached, so a missing commend hits the
                    // provider on every call. Found entries live for 1 hour.
                    CacheManager.Add(cacheKey, entity, PRIBENIXCacheManager.CachingExpirationType.ObjectRelativelyStable);
                }
            }
            return entity;
        }

        /// <summary>
        /// Get the thread to be commended
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="cacheable">Determines whether this function should be cacheable.</param>
        /// <returns></returns>
        public PagingDataSet<ClubApplicationCommend> GetCommendedThreads(ClubApplicationCommendQuery query, bool cacheable)
        {
            // The prefix is written onto the caller's query before CacheKey is read, so the query
            // object is changed by this call.
            query.CacheKeyPrefix = CacheKeyPrefix;
            string cacheKey = query.CacheKey;
            PagingDataSet<ClubApplicationCommend> list = null;
            if (cacheable)
            {
                list = CacheManager.Get(cacheKey) as PagingDataSet<ClubApplicationCommend>;
            }
            if (list == null)
            {
                list = DataProvider.GetApplicationCommends(query);
                if (cacheable)
                {
                    // SingleObject falls to the 10-minute default.
                    CacheManager.Add(cacheKey, list, PRIBENIXCacheManager.CachingExpirationType.SingleObject);
                }
            }
            return list;
        }

        /// <summary>
        /// remove the commend and the commend lists of its club from cache
        /// </summary>
        private void RemoveFromCache(ClubApplicationCommend entity)
        {
            CacheManager.Remove(ClubCommendCacheKey(entity.CommendID));
            // Clears list entries whose keys start with "{prefix}::ClubID:{id}". For example,
            // prefix "P" and club 5 give "P::ClubID:5". That text also matches clubs 50 and 51,
            // which only causes extra reloads.
            CacheManager.RemoveItemsByStartsWith(string.Format("{0}::ClubID:{1}", this.CacheKeyPrefix, entity.ClubID));
            // Entries keyed under ClubID 0 are cleared on every change, whichever club the commend
            // belongs to.
            CacheManager.RemoveItemsByStartsWith(string.Format("{0}::ClubID:{1}", this.CacheKeyPrefix, 0));
        }

        /// <summary>
        /// the cachke key for a single application commend
        /// </summary>
        /// <param name="commendID">The commend ID.</param>
        /// <returns>the cachke key for a single application commend</returns>
        private string ClubCommendCacheKey(int commendID)
        {
            // For example, prefix "P" and commend 42 give "P_ClubCommends:42". The "_" form does
            // not start with the "::ClubID:" text cleared above.
            return string.Format("{0}_ClubCommends:{1}", CacheKeyPrefix, commendID);
        }

        /// <summary>
        /// Any action not listed maps to Unchanged.
        /// </summary>
        private ObjectState ConvertFormDataProviderAction(DataProviderAction action)
        {
            ObjectState status = ObjectState.Unchanged;
            switch (action)
            {
                case DataProviderAction.Create:
                    status = ObjectState.Create;
                    break;
                case DataProviderAction.Update:
                    status = ObjectState.Update;
                    break;
                case DataProviderAction.Delete:
                    status = ObjectState.Delete;
                    break;
                case DataProviderAction.Unchanged:
                    status = ObjectState.Unchanged;
                    break;
            }
            return status;
        }

        /// <summary>
        /// Subclasses share one cache manager. Two subclasses with the same prefix would read and
        /// clear each other's entries.
        /// </summary>
        public abstract string CacheKeyPrefix
        {
            get;
        }
    }
}
