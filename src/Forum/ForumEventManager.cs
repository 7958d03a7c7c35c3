/*
 * Loads the forum modules listed under DalroNia/ForumModules in PRIBENIXConfig and dispatches
 * section, thread, post and point events to the handlers registered with it. The first Instance
 * call builds the manager under a lock, creates each module from its type name and calls Init with
 * the manager and the module's XML, before the instance is published. Handlers live in one
 * EventHandlerList keyed by private objects; ForumEvents calls the internal Execute methods, which
 * invoke every handler for a key with GlobalEventArgs carrying the forum application ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Linq;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛事件管理器：加载 PRIBENIX.config 中 DalroNia/ForumModules 注册的模块，并触发论坛事件
    /// </summary>
    public class ForumEventManager
    {
        #region event keys

        /// <summary>
        /// Identity-only keys: each object is unique, so each event gets its own slot in Events.
        /// </summary>
        private static readonly object EventKey_BeforeForumSectionChange = new object();
        private static readonly object EventKey_AfterForumSectionChange = new object();
        private static readonly object EventKey_BeforeForumThreadChange = new object();
        private static readonly object EventKey_AfterForumThreadChange = new object();
        private static readonly object EventKey_PreBeforeForumPostChange = new object();
        private static readonly object EventKey_BeforeForumPostChange = new object();
        private static readonly object EventKey_AfterForumPostChange = new object();
        private static readonly object EventKey_PointChangeOfForumPost = new object();

        #endregion

        private EventHandlerList Events = new EventHandlerList();
        /// <summary>
        /// Modules by configured name; a repeated name replaces the earlier module, which has
        /// already run Init.
        /// </summary>
        private Dictionary<string, IForumModule> modules = new Dictionary<string, IForumModule>();

        private static volatile ForumEventManager instance = null;
        private static readonly object sync = new object();

        #region instantiation

        /// <summary>
        /// 获取实例（首次获取时加载模块）
        /// </summary>
        public static ForumEventManager Instance()
        {
            // Double-checked lock: the outer check skips locking once built, and the inner one
            // stops a waiting thread from building a second instance.
            if (instance == null)
            {
                lock (sync)
                {
                    if (instance == null)
                    {
                        ForumEventManager eventManager = new ForumEventManager();
                        XmlNode modulesSection = PRIBENIXConfig.Instance().GetConfigSection("DalroNia/ForumModules");
                        // With no ForumModules section the manager is created with no modules, and
                        // events have no handlers until something subscribes.
                        if (modulesSection != null)
                        {
                            foreach (XmlNode moduleNode in modulesSection.ChildNodes)
                            {
                                // Only add elements count; comments, text and elements with other
                                // names are skipped.
                                if (moduleNode.NodeType != XmlNodeType.Element || moduleNode.Name != "add")
                                    continue;

                                // A missing name or type attribute throws a NullReferenceException
                                // here.
                                string name = moduleNode.Attributes["name"].Value;
                                string typeName = moduleNode.Attributes["type"].Value;
                                // Type.GetType needs an assembly-qualified name unless the type is
                                // in the calling assembly or mscorlib.
                                Type type = Type.GetType(typeName);
                                if (type == null)
                                    throw new Exception(typeName + " does not exist");
                                IForumModule module = Activator.CreateInstance(type) as IForumModule;
                                if (module == null)
                                    throw new Exception(typeName + " does not implement IForumModule");

                                // Init receives the still unpublished manager, so any handlers a
                                // module adds go on this instance.
                                module.Init(eventManager, XElement.Parse(moduleNode.OuterXml));
                                eventManager.modules[name] = module;
                            }
                        }
                        // Published only after every module has run Init; if anything above
                        // throws, instance stays null and the next call reloads all modules.
                        instance = eventManager;
                    }
                }
            }
            return instance;
        }

        #endregion

        #region events

        public event ForumSectionEventHandler BeforeForumSectionChange
        {
            add { Events.AddHandler(EventKey_BeforeForumSectionChange, value); }
            remove { Events.RemoveHandler(EventKey_BeforeForumSectionChange, value); }
        }

        public event ForumSectionEventHandler AfterForumSectionChange
        {
            add { Events.AddHandler(EventKey_AfterForumSectionChange, value); }
            remove { Events.RemoveHandler(EventKey_AfterForumSectionChange, value); }
        }

        public event ForumThreadEventHandler BeforeForumThreadChange
        {
            add { Events.AddHandler(EventKey_BeforeForumThreadChange, value); }
            remove { Events.RemoveHandler(EventKey_BeforeForumThreadChange, value); }
        }

        public event ForumThreadEventHandler AfterForumThreadChange
        {
            add { Events.AddHandler(EventKey_AfterForumThreadChange, value); }
            remove { Events.RemoveHandler(EventKey_AfterForumThreadChange, value); }
        }

        public event ForumPostEventHandler PreBeforeForumPostChange
        {
            add { Events.AddHandler(EventKey_PreBeforeForumPostChange, value); }
            remove { Events.RemoveHandler(EventKey_PreBeforeForumPostChange, value); }
        }

        public event ForumPostEventHandler BeforeForumPostChange
        {
            add { Events.AddHandler(EventKey_BeforeForumPostChange, value); }
            remove { Events.RemoveHandler(EventKey_BeforeForumPostChange, value); }
        }

        public event ForumPostEventHandler AfterForumPostChange
        {
            add { Events.AddHandler(EventKey_AfterForumPostChange, value); }
            remove { Events.RemoveHandler(EventKey_AfterForumPostChange, value); }
        }

        public event ForumPostPointEventHandler PointChangeOfForumPost
        {
            add { Events.AddHandler(EventKey_PointChangeOfForumPost, value); }
            remove { Events.RemoveHandler(EventKey_PointChangeOfForumPost, value); }
        }

        #endregion

        #region execution

        internal void ExecuteForumSectionEvent(bool isAfter, ForumSection section, ObjectState state)
        {
            // The indexer gives the combined delegate for the key, or null when nothing is
            // subscribed, in which case nothing runs.
            ForumSectionEventHandler handler = Events[isAfter ? EventKey_AfterForumSectionChange : EventKey_BeforeForumSectionChange] as ForumSectionEventHandler;
            if (handler != null)
                handler(section, new GlobalEventArgs(state, ApplicationIDsExtensions.Forum(ApplicationIDs.Instance())));
        }

        internal void ExecuteForumThreadEvent(bool isAfter, ForumThread thread, ObjectState state)
        {
            ForumThreadEventHandler handler = Events[isAfter ? EventKey_AfterForumThreadChange : EventKey_BeforeForumThreadChange] as ForumThreadEventHandler;
            if (handler != null)
                handler(thread, new GlobalEventArgs(state, ApplicationIDsExtensions.Forum(ApplicationIDs.Instance())));
        }

        /// <summary>
        /// A third post stage with its own key; it shares the dispatch below with the before and
        /// after stages.
        /// </summary>
        internal void ExecutePreBeforeForumPostEvent(ForumPost post, ObjectState state)
        {
            ExecuteForumPostEvent(EventKey_PreBeforeForumPostChange, post, state);
        }

        internal void ExecuteForumPostEvent(bool isAfter, ForumPost post, ObjectState state)
        {
            ExecuteForumPostEvent(isAfter ? EventKey_AfterForumPostChange : EventKey_BeforeForumPostChange, post, state);
        }

        private void ExecuteForumPostEvent(object key, ForumPost post, ObjectState state)
        {
            ForumPostEventHandler handler = Events[key] as ForumPostEventHandler;
            if (handler != null)
                handler(post, new GlobalEventArgs(state, ApplicationIDsExtensions.Forum(ApplicationIDs.Instance())));
        }

        internal void ExecutePointChangeOfForumPostEvent(ForumPost post, ObjectState state, UserPointDirection userPointDirection)
        {
            // Same dispatch as the other events, with the direction of the point change also
            // passed to each handler.
            ForumPostPointEventHandler handler = Events[EventKey_PointChangeOfForumPost] as ForumPostPointEventHandler;
            if (handler != null)
                handler(post, new GlobalEventArgs(state, ApplicationIDsExtensions.Forum(ApplicationIDs.Instance())), userPointDirection);
        }

        #endregion
    }
}
