/*
 * Answers membership questions from a single cached record. GetEventMember builds a key from the
 * event and user IDs and reads the cache unless real-time data is requested. On a miss it asks the
 * data provider and stores the result. IsMember and IsManager both reuse it.
 */
using DalroNia.Caching;

namespace DalroNia.Event
{
    /// <summary>
    /// 活动成员的业务逻辑
    /// </summary>
    public static class EventMembers
    {
        /// <summary>
        /// 获取用户在活动中的成员记录，不是成员时为null
        /// </summary>
        public static EventMember GetEventMember(int userID, int eventID, bool isRealTime)
        {
            // The event ID comes first, then the user: event 5 and user 9 give "EventMember:5-9".
            string cacheKey = string.Format("EventMember:{0}-{1}", eventID, userID);
            EventMember member = isRealTime ? null : CacheRepository.Get(cacheKey, false) as EventMember;
            if (member == null)
            {
                member = EventDataProvider.Instance().GetEventMember(userID, eventID);
                CacheRepository.AddOrReplace(cacheKey, member, CachingExpirationTypes.UntilObjectUpdate);
            }
            return member;
        }

        /// <summary>
        /// 用户是否是活动的（已批准的）成员
        /// </summary>
        public static bool IsMember(int userID, int eventID, bool isRealTime)
        {
            EventMember member = GetEventMember(userID, eventID, isRealTime);
            return member != null && member.IsApproved;
        }

        /// <summary>
        /// 用户是否是活动的经理
        /// </summary>
        public static bool IsManager(int userID, int eventID, bool isRealTime)
        {
            EventMember member = GetEventMember(userID, eventID, isRealTime);
            // Unlike IsMember, this does not look at IsApproved.
            return member != null && member.IsManager;
        }
    }
}
