/*
 * Keeps the application-support events (guestbook post changes, ratings, site category merges) and
 * the extension modules that subscribe to them. Handlers live in one EventHandlerList per manager,
 * keyed by private static objects, and the internal Execute methods look up the handler for a key
 * and invoke it. Instance() builds the manager once from the
 * ApplicationSupportEventExtensionModules configuration section and lets each configured module
 * initialise itself against it. It then keeps the manager in the configuration cache, so later
 * calls reuse the same object and its subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Web;

namespace DalroNia.Application
{
    public class ApplicationSupportEventManager
    {
        /// <summary>
        /// This store belongs to each instance, so subscriptions belong to whichever manager object
        /// Instance() returned, which is the cached one.
        /// </summary>
        private System.ComponentModel.EventHandlerList Events = new System.ComponentModel.EventHandlerList();

        /// <summary>
        /// These keys are used only for their identity. Each object is unique, so the four events
        /// can never collide in the list.
        /// </summary>
        private static object EventKey_BeforeGuestbookPostChange = new object();
        private static object EventKey_AfterGuestbookPostChange = new object();
        private static object EventKey_Rate = new object();
        private static object EventKey_BeforeSiteCategoryMerge = new object();
        
        /// <summary>
        /// Guards construction in Instance() so that concurrent first callers build only one
        /// manager.
        /// </summary>
        private static readonly object sync = new object();

        /// <summary>
        /// BeforeGuestbookPostChange is raised before the guestbook post is created/modified/deleted.
        /// </summary>
        public event GuestbookPostEventHandler BeforeGuestbookPostChange
        {
            add { Events.AddHandler(ApplicationSupportEventManager.EventKey_BeforeGuestbookPostChange, value); }
            remove { Events.RemoveHandler(ApplicationSupportEventManager.EventKey_BeforeGuestbookPostChange, value); }
        }

        /// <summary>
        /// AfterGuestbookPostChange is raised after the guestbook post is created/modified/deleted.
        /// </summary>
        public event GuestbookPostEventHandler AfterGuestbookPostChange
        {
            add { Events.AddHandler(ApplicationSupportEventManager.EventKey_AfterGuestbookPostChange, value); }
            remove { Events.RemoveHandler(ApplicationSupportEventManager.EventKey_AfterGuestbookPostChange, value); }
        }

        public event RateEventHandler Rate
        {
            add { Events.AddHandler(ApplicationSupportEventManager.EventKey_Rate, value); }
            remove { Events.RemoveHandler(ApplicationSupportEventManager.EventKey_Rate, value); }
        }

        public event SiteCategoryMoveOrMergeEventHandler BeforeSiteCategoryMerge
        {
            add { Events.AddHandler(ApplicationSupportEventManager.EventKey_BeforeSiteCategoryMerge, value); }
            remove { Events.RemoveHandler(ApplicationSupportEventManager.EventKey_BeforeSiteCategoryMerge, value); }
        }

        /// <summary>
        /// Maps configured names to modules. A later add with the same name replaces the earlier
        /// module.
        /// </summary>
        private Dictionary<string, IApplicationSupportModule> modules = new Dictionary<string, IApplicationSupportModule>();

        /// <summary>
        /// Private, so managers come only from Instance().
        /// </summary>
        private ApplicationSupportEventManager()
        {
        }

        internal static ApplicationSupportEventManager Instance()
        {
            DalroNia.Caching.PRIBENIXCacheManager cacheManager = DalroNia.Caching.PRIBENIXCacheManagerFactory.GetCacheManager(Configuration.CacheManagerNames.Instance().Configuration());
            ApplicationSupportEventManager userSupportEventManager = cacheManager.Get("CacheKey_ApplicationSupportEventManager") as ApplicationSupportEventManager;

            if (userSupportEventManager == null)
            {
                lock (sync)
                {
                    // Checked again inside the lock, because another thread may have built and
                    // cached the manager while this one waited.
                    userSupportEventManager = cacheManager.Get("CacheKey_ApplicationSupportEventManager") as ApplicationSupportEventManager;
                    if (userSupportEventManager == null)
                    {
                        Configuration.PRIBENIXConfig config = Configuration.PRIBENIXConfig.Instance();
                        XmlNode section = config.GetConfigSection("DalroNia/ApplicationSupportEventExtensionModules");

                        userSupportEventManager = new ApplicationSupportEventManager();

                        if (section != null)
                        {
                            // Children are applied in document order. A clear drops every module
                            // added above it, and a remove only affects names already added.
                            foreach (XmlNode node in section.ChildNodes)
                            {
                                // Comment nodes are skipped, and any element name other than
                                // clear, remove and add falls through the switch unused.
                                if (node.NodeType != XmlNodeType.Comment)
                                {
                                    switch (node.Name)
                                    {
                                        case "clear":
                                            userSupportEventManager.modules.Clear();
                                            break;
                                        case "remove":
                                            // Removing a name that was never added does nothing,
                                            // since Dictionary.Remove just returns false.
                                            userSupportEventManager.modules.Remove(node.Attributes["name"].Value);
                                            break;
                                        case "add":
                                            string name = node.Attributes["name"].Value;
                                            string typeName = node.Attributes["type"].Value;
                                            // Type.GetType returns null when the type cannot be
                                            // resolved, which becomes the exception below rather
                                            // than a later null reference.
                                            Type t = Type.GetType(typeName);
                                            if (t == null)
                                                throw new Exception(typeName + " does not exist");
                                            // Activator.CreateInstance needs a public
                                            // parameterless constructor. A type that builds but
                                            // does not implement the interface becomes null
                                            // through the as cast.
                                            IApplicationSupportModule module = Activator.CreateInstance(t) as IApplicationSupportModule;
                                            if (module == null)
                                                throw new Exception(typeName + " does not implement IApplicationSupportModule or is not configured correctly");
                                            // Init receives the manager before it is cached.
                                            // Anything a module attaches through the public events
                                            // is therefore in place before other callers can
                                            // obtain this manager.
                                            module.Init(userSupportEventManager, node);
                                            userSupportEventManager.modules[name] = module;
                                            break;
                                    }
                                }
                            }
                        }

                        // Cached together with the configuration file path passed to Add.
                        cacheManager.Add("CacheKey_ApplicationSupportEventManager", userSupportEventManager, config.ConfigFullFilePath);
                    }
                }
            }

            return userSupportEventManager;
        }


        internal void ExecuteBeforeGuestbookPostChange(GuestbookPost post, DalroNia.Common.GlobalEventArgs e)
        {
            this.ExecuteGuestbookPostEvent(ApplicationSupportEventManager.EventKey_BeforeGuestbookPostChange, post, e);
        }

        internal void ExecuteAfterGuestbookPostChange(GuestbookPost post, DalroNia.Common.GlobalEventArgs e)
        {
            this.ExecuteGuestbookPostEvent(ApplicationSupportEventManager.EventKey_AfterGuestbookPostChange, post, e);
        }

        protected void ExecuteGuestbookPostEvent(object EventKey, GuestbookPost post, DalroNia.Common.GlobalEventArgs e)
        {
            // Looks up the delegate stored under the given key and calls it. When nothing is
            // subscribed the lookup gives null and the call is skipped. A multicast handler runs
            // its subscribers in subscription order, and an exception from one stops the rest and
            // reaches the caller.
            GuestbookPostEventHandler handler = this.Events[EventKey] as GuestbookPostEventHandler;

            if (handler != null) handler(post, e);
        }

        internal void ExecuteRateEvents(Rating rating, int applicationID)
        {
            RateEventHandler handler = this.Events[ApplicationSupportEventManager.EventKey_Rate] as RateEventHandler;
            
            if (handler != null)
            {
                // Ratings are always reported with ObjectState.Update and the given application
                // ID.
                handler(rating, new DalroNia.Common.GlobalEventArgs(DalroNia.Common.ObjectState.Update, applicationID));
            }
        }

        internal void ExecuteBeforeSiteCategoryMerge(SiteCategory fromSiteCategory, SiteCategory toSiteCategory)
        { 
            this.ExecuteSiteCategoryMoveOrMergeEvent(ApplicationSupportEventManager.EventKey_BeforeSiteCategoryMerge,
                fromSiteCategory,
                toSiteCategory);
        }

        protected void ExecuteSiteCategoryMoveOrMergeEvent(object EventKey, SiteCategory fromSiteCategory, SiteCategory toSiteCategory)
        {
            // Uses the same lookup-and-invoke pattern for the category move/merge handler type.
            SiteCategoryMoveOrMergeEventHandler handler = this.Events[EventKey] as SiteCategoryMoveOrMergeEventHandler;

            if (handler != null) handler(fromSiteCategory, toSiteCategory);
        }
    }
}
