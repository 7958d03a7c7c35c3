/*
 * A singleton manager that plugs the event module into ClubApplicationCommendManager. It supplies
 * EventClubCommendDataProvider as the data source, the Event application ID, and "EventClubEvent"
 * as the cache key prefix.
 */
using System.Configuration;


using DalroNia;
using DalroNia.Configuration;
using DalroNia.Club;

namespace DalroNia.Event
{
    public class EventClubCommendManager:ClubApplicationCommendManager
    {
        private static EventClubCommendManager _instance = null;
        /// <summary>
        /// Created on the first call and reused afterwards; the private constructor stops other
        /// code from making more instances.
        /// </summary>
        public static EventClubCommendManager Instance()
        {
            if(_instance==null)
                _instance = new EventClubCommendManager();
            return _instance;
        }
        private EventClubCommendManager()
        {
        }

        public override ClubCommendDataProvider DataProvider
        {
            get 
            {
                return EventClubCommendDataProvider.Instance();
            }
        }

        public override int ApplicationID
        {
            get { return DalroNia.Configuration.ApplicationIDs.Instance().Event(); }
        }

       
        public override string CacheKeyPrefix
        {
            get { return "EventClubEvent"; }
        }
    }
}
