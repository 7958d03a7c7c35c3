/*
 * Keeps event favorite counts in step with favorites. When a favorite of the event-thread kind is
 * created, the count goes up; when one is deleted, it goes down.
 */
using System;
using System.Xml.Linq;
using DalroNia.Common;


namespace DalroNia.Event.Modules
{
    public class EventFavoriteStatistics : IServiceModule
    {
        public void Init(ServiceEventManager em, XElement xElement)
        {
            em.FavoriteChange += new FavoriteEventHandler(em_FavoriteChange);
        }

        /// <summary>
        /// 收藏量统计
        /// </summary>
        void em_FavoriteChange(Favorite favorite, string favoriteItemKey, ObjectState state)
        {
            // Favorites of other item kinds are ignored.
            if (favoriteItemKey.Equals(FavoriteItemKeys.Instance().EventThread()))
            {
                // Update and other states leave the count unchanged.
                if (state == ObjectState.Create)
                {
                    //更新event的favorite数量
                    EventThreads.ChangeFavoriteThreadCount(favorite.UserID, favorite.ItemID, FavirateCountDirection.Increment);
                }
                else if (state == ObjectState.Delete)
                {
                    //更新event的favorite数量
                    EventThreads.ChangeFavoriteThreadCount(favorite.UserID, favorite.ItemID, FavirateCountDirection.Decrement);
                }
            }


        }
    }
}
