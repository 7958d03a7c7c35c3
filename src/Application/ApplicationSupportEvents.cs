/*
 * Gives business code one static entry point per application-support event. Each method raises the
 * event first on this module's ApplicationSupportEventManager and then on
 * DalroNia.Common.ServiceEventManager with the same arguments. Both managers are fetched through
 * Instance() on every call.
 */
using DalroNia.Configuration;
using DalroNia.Caching;

namespace DalroNia.Application
{
    /// <summary>
    /// Provides events for ApplicationSupport Business Logic Layer
    /// </summary>
    public static class ApplicationSupportEvents
    {
        /// <summary>
        /// BeforeGuestbookPostChange is raised before the guestbook post is created/modified/deleted.
        /// </summary>
        public static void BeforeGuestbookPostChange(GuestbookPost post, DalroNia.Common.GlobalEventArgs e)
        {
            // If a handler on the first manager throws, the ServiceEventManager call on the same
            // line never runs.
            ApplicationSupportEventManager.Instance().ExecuteBeforeGuestbookPostChange(post, e); DalroNia.Common.ServiceEventManager.Instance().ExecuteBeforeGuestbookPostChange(post, e);
        }

        /// <summary>
        /// AfterGuestbookPostChange is raised after the guestbook post is created/modified/deleted.
        /// </summary>
        public static void AfterGuestbookPostChange(GuestbookPost post, DalroNia.Common.GlobalEventArgs e)
        {
            ApplicationSupportEventManager.Instance().ExecuteAfterGuestbookPostChange(post, e); DalroNia.Common.ServiceEventManager.Instance().ExecuteAfterGuestbookPostChange(post, e);
        }


        public static void Rate(Rating rating, int applicationID)
        {
            // Both managers receive the raw rating and application ID.
            // ApplicationSupportEventManager builds the event arguments itself.
            ApplicationSupportEventManager.Instance().ExecuteRateEvents(rating, applicationID); DalroNia.Common.ServiceEventManager.Instance().ExecuteRateEvents(rating, applicationID);
        }

        public static void BeforeSiteCategoryMerge(SiteCategory fromSiteCategory, SiteCategory toSiteCategory)
        {
            ApplicationSupportEventManager.Instance().ExecuteBeforeSiteCategoryMerge(fromSiteCategory, toSiteCategory); DalroNia.Common.ServiceEventManager.Instance().ExecuteBeforeSiteCategoryMerge(fromSiteCategory, toSiteCategory);
        }
    }
}
