/*
 * Builds one shared dispatcher for bookmark events and caches it. Consumers and configured modules
 * attach handlers to it, and the bookmark code fires them. Instance looks the dispatcher up in the
 * bookmark cache. On a miss it builds one under a lock, reads the module list from configuration
 * and hands the new dispatcher to each module's Init before caching it. Handlers sit in one
 * EventHandlerList keyed by private static objects. Each internal Execute method fetches the
 * combined delegate for one key and calls it with a GlobalEventArgs holding the object state and
 * the bookmark application ID.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.ComponentModel;
using DalroNia.Configuration;
using DalroNia.Caching;
using DalroNia.Common;
using DalroNia.Utils;


namespace DalroNia.Bookmark
{
	/// <summary>
	/// Dispatches bookmark events to registered handlers and configured extension modules.
	/// </summary>
	public class BookmarkEventManager
	{
		#region event keys
        /// <summary>
        /// Each key is a separate object used only for its reference identity, so every event keeps
        /// its own handler chain inside the one shared EventHandlerList.
        /// </summary>
        private static object EventKey_BeforeUserBookmarkChange = new object();
        private static object EventKey_AfterUserBookmarkChange = new object();

		private static object EventKey_AfterBookmarkChange = new object();

        private static object EventKey_BeforeBookmarkCommentChange = new object();
        private static object EventKey_AfterBookmarkCommentChange = new object();

        private static object EventKey_VoteBookmark = new object();
       
		#endregion

        /// <summary>
        /// Holds the single dispatcher under "CacheKey_BookmarkEventManager". Instance adds the
        /// entry together with the config file path, so the entry is tied to that file, and once it
        /// is gone the dispatcher and its module list are rebuilt.
        /// </summary>
        private static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().Bookmark());
        /// <summary>
        /// Static lock, so only one thread at a time can build and cache a dispatcher after a cache
        /// miss.
        /// </summary>
        private static readonly object sync = new object();

        #region Properties storging global event handler
        /// <summary>
        /// Belongs to the instance, so handlers attached to one dispatcher are not carried over to
        /// a rebuilt one; only what modules add again in Init is attached.
        /// </summary>
        private EventHandlerList Events = new EventHandlerList();
        #endregion

        #region Internal extension modules
        /// <summary>
        /// Modules keyed by their configured name; a later add with the same name replaces the
        /// earlier module.
        /// </summary>
        private Dictionary<string, IBookmarkModule> modules = new Dictionary<string, IBookmarkModule >();
        #endregion




        #region instantiation
        /// <summary>
        /// called by module consumers to create instance of this class
        /// </summary>
        /// <returns></returns>
        static internal BookmarkEventManager Instance()
        {
            // non-sysnchronized get from cache 
            // it is removed by PRIBENIXConfig object when the config file has been changed
            BookmarkEventManager global = CacheManager.Get("CacheKey_BookmarkEventManager") as BookmarkEventManager;

            // check for valid reference 
            if (global == null)
            {
                // sync critical code blocks
                lock (sync)
                {
                    // check again inside the lock
                    global = CacheManager.Get("CacheKey_BookmarkEventManager") as BookmarkEventManager;

                    // check for valid reference 
                    if (global == null)
                    {
                        // Reached only when the second cache check inside the lock also misses, so
                        // threads that waited on the lock reuse the dispatcher built by the first
                        // thread.
                        PRIBENIXConfig config = PRIBENIXConfig.Instance();
                        XmlNode modulesSection = config.GetConfigSection("DalroNia/BookmarkEventExtensionModules");

                        global = new BookmarkEventManager();

                        // Without a modules section the dispatcher is still built and cached, just
                        // with no modules.
                        if (modulesSection != null)
                        {
                            foreach (XmlNode moduleNode in modulesSection.ChildNodes)
                            {
                                // XML comments are skipped; any other node is matched by its name
                                // below.
                                if (moduleNode.NodeType == XmlNodeType.Comment)
                                    continue;

                                // Children are applied in document order, so clear drops every
                                // module added above it and remove affects only earlier adds; e.g.
                                // add A, add B, remove A leaves only B. Names other than clear,
                                // remove and add are ignored.
                                switch (moduleNode.Name)
                                {
                                    case "clear":
                                        global.modules.Clear();
                                        break;
                                    case "remove":
                                        // Removing a name that is not present does nothing; a
                                        // remove element with no name attribute fails on the null
                                        // attribute.
                                        global.modules.Remove(moduleNode.Attributes["name"].Value);
                                        break;
                                    case "add":
                                        string attribName = moduleNode.Attributes["name"].Value;
                                        // Both attributes are required, and the type string must
                                        // be resolvable by Type.GetType, which for types outside
                                        // the calling assembly and mscorlib needs an
                                        // assembly-qualified name.
                                        string attribType = moduleNode.Attributes["type"].Value;
                                        Type adnType = Type.GetType(attribType);

                                        if (adnType == null) throw new Exception(attribType + " does not exist");

                                        // CreateInstance needs a public parameterless constructor;
                                        // the as cast gives null when the type does not implement
                                        // IBookmarkModule, which the next check reports.
                                        IBookmarkModule adn = System.Activator.CreateInstance(adnType) as IBookmarkModule;

                                        if (adn == null) throw new Exception(attribType + " does not implement IBookmarkModule or is not configured correctly");

                                        // Init runs before the dispatcher is cached or returned,
                                        // so any handlers a module adds here are in place before
                                        // the first event fires; an exception here aborts the
                                        // build and nothing is cached.
                                        adn.Init(global, moduleNode);
                                        
                                        global.modules[attribName] = adn;
                                        break;
                                }
                            }
                        }

                        // cache global object that can be removed when PRIBENIXConfig config file changes
                        CacheManager.Add("CacheKey_BookmarkEventManager", global, PRIBENIXConfig.Instance().ConfigFullFilePath);
                    }
                }
            }
            return global;

        }


        #endregion

        /// <summary>
        /// event handler exposures for each object types
        /// </summary>
        public event UserBookmarkEventHandler BeforeUserBookmarkChange
        {
            // EventHandlerList combines handlers added under the same key into one multicast
            // delegate, and they are called in the order they were added.
            add
            {
                Events.AddHandler(EventKey_BeforeUserBookmarkChange, value);
            }
            remove
            {
                Events.RemoveHandler(EventKey_BeforeUserBookmarkChange, value);
            }
        }

        public event UserBookmarkEventHandler AfterUserBookmarkChange
        {
            add
            {
                Events.AddHandler(EventKey_AfterUserBookmarkChange, value);
            }
            remove
            {
                Events.RemoveHandler(EventKey_AfterUserBookmarkChange, value);
            }
        }

        public event BookmarkEventHandler AfterBookmarkChange
        {
            add
            {
                Events.AddHandler(EventKey_AfterBookmarkChange, value);
            }
            remove
            {
                Events.RemoveHandler(EventKey_AfterBookmarkChange, value);
            }
        }

        public event BookmarkCommentEventHandler BeforBookmarkCommentChange
        {
            add
            {
                Events.AddHandler(EventKey_BeforeBookmarkCommentChange, value);
            }
            remove
            {
                Events.RemoveHandler(EventKey_BeforeBookmarkCommentChange, value);
            }
        }

        public event BookmarkCommentEventHandler AfterBookmarkCommentChange
        {
            add
            {
                Events.AddHandler(EventKey_AfterBookmarkCommentChange, value);
            }
            remove
            {
                Events.RemoveHandler(EventKey_AfterBookmarkCommentChange, value);
            }
        }

        public event BookmarkVoteEventHandler VoteBookmark
        {
            add
            {
                Events.AddHandler(EventKey_VoteBookmark, value);
            }
            remove
            {
                Events.RemoveHandler(EventKey_VoteBookmark, value);
            }
        }

        /// <summary>
        /// exeution methods for each object types
        /// </summary>
        internal void ExecuteBeforUserBookmarkChangeEvents(UserBookmark userBookmark, ObjectState state)
        {
            ExecuteUserBookmarkEvent(EventKey_BeforeUserBookmarkChange, userBookmark, state);
        }

        internal void ExecuteAfterUserBookmarkChangeEvents(UserBookmark userBookmark, ObjectState state)
        {
            ExecuteUserBookmarkEvent(EventKey_AfterUserBookmarkChange, userBookmark, state);
        }

        internal void ExecuteAfterBookmarkChangeEvents(Bookmark bookmark, ObjectState state)
        {
            // The lookup gives null when no handler is registered for the key, and the call is
            // then skipped.
            BookmarkEventHandler eventHandler = Events[EventKey_AfterBookmarkChange] as BookmarkEventHandler;
            if (eventHandler != null)
            {
                eventHandler(bookmark, new GlobalEventArgs(state, ApplicationIDs.Instance().Bookmark()));
            }
        }

        internal void ExecuteBeforBookmarkCommentChangeEvents(BookmarkComment bookmarkComment, ObjectState state)
        {
            ExecuteBookmarkCommentEvent(EventKey_BeforeBookmarkCommentChange, bookmarkComment, state);
        }

        internal void ExecuteAfterBookmarkCommentChangeEvents(BookmarkComment bookmarkComment, ObjectState state)
        {
            ExecuteBookmarkCommentEvent(EventKey_AfterBookmarkCommentChange, bookmarkComment, state);
        }

        internal void ExecuteVoteBookmarkEvents(BookmarkVote bookmarkVote)
        {
            BookmarkVoteEventHandler eventHandler = Events[EventKey_VoteBookmark] as BookmarkVoteEventHandler;
            if (eventHandler != null)
            {
                // No state is passed in for votes, so every vote event is reported as
                // ObjectState.Create.
                eventHandler(bookmarkVote, new GlobalEventArgs(ObjectState.Create, ApplicationIDs.Instance().Bookmark()));
            }
        }

        #region private execution methods

        /// <summary>
        /// Shared body of the two user-bookmark Execute methods; only the key differs, and it
        /// selects the before chain or the after chain. A handler that throws stops the handlers
        /// after it, and the exception reaches the caller.
        /// </summary>
        protected void ExecuteUserBookmarkEvent(object EventKey, UserBookmark userBookmark, ObjectState state)
        {
            UserBookmarkEventHandler eventHandler = Events[EventKey] as UserBookmarkEventHandler;
            if (eventHandler != null)
            {
                eventHandler(userBookmark, new GlobalEventArgs(state, ApplicationIDs.Instance().Bookmark()));
            }
        }

        /// <summary>
        /// Same pattern for comment events; the key selects the before handlers or the after
        /// handlers.
        /// </summary>
        protected void ExecuteBookmarkCommentEvent(object eventKey, BookmarkComment bookmarkComment, ObjectState state)
        {
            BookmarkCommentEventHandler eventHandler = Events[eventKey] as BookmarkCommentEventHandler;
            if (eventHandler != null)
            {
                eventHandler(bookmarkComment, new GlobalEventArgs(state, ApplicationIDs.Instance().Bookmark()));
            }
        }


        #endregion
    }
}
