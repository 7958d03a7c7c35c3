/*
 * Shared event hub for news threads. The first Instance call builds one manager, creates each
 * module listed as an add element under DalroNia/NewsModules, and lets each module subscribe
 * during Init. A call to ExecuteAfterNewsThreadChangeEvents then invokes every subscribed handler
 * with the thread, the change state and the news application ID. Handlers live in an
 * EventHandlerList keyed by a private static object, and loaded modules are kept in a dictionary
 * keyed by their name attribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Linq;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.News
{
    /// <summary>
    /// 新闻事件管理器：加载 PRIBENIX.config 中 DalroNia/NewsModules 注册的模块（INewsModule），并触发新闻事件
    /// </summary>
    public class NewsEventManager
    {
        /// <summary>
        /// Identity key for the handler list; a dedicated object guarantees that no other event can
        /// share this slot.
        /// </summary>
        private static readonly object EventKey_AfterNewsThreadChange = new object();

        private EventHandlerList Events = new EventHandlerList();
        /// <summary>
        /// Keeps each loaded module alive for the manager's lifetime; a repeated name attribute
        /// replaces the earlier module here, but that module's Init has already run and any
        /// handlers it added stay subscribed.
        /// </summary>
        private Dictionary<string, INewsModule> modules = new Dictionary<string, INewsModule>();

        private static volatile NewsEventManager instance = null;
        private static readonly object sync = new object();

        /// <summary>
        /// 获取实例（首次获取时加载模块）
        /// </summary>
        public static NewsEventManager Instance()
        {
            // Double-checked locking: the outer test skips the lock once loading is done, and the
            // inner test stops a thread that waited on the lock from loading the modules a second
            // time.
            if (instance == null)
            {
                lock (sync)
                {
                    if (instance == null)
                    {
                        // Built in a local and published only at the end, so no caller receives a
                        // manager whose modules are partly initialized; if any module fails, the
                        // exception leaves instance null and the next call repeats the whole load.
                        NewsEventManager eventManager = new NewsEventManager();
                        XmlNode modulesSection = PRIBENIXConfig.Instance().GetConfigSection("DalroNia/NewsModules");
                        if (modulesSection != null)
                        {
                            foreach (XmlNode moduleNode in modulesSection.ChildNodes)
                            {
                                // Skips comments, whitespace and any element other than add, so
                                // the section may contain these without error.
                                if (moduleNode.NodeType != XmlNodeType.Element || moduleNode.Name != "add")
                                    continue;

                                // A missing type or name attribute makes the indexer return null
                                // and the Value access throw; Type.GetType with a plain name only
                                // finds types in the calling assembly or mscorlib, so other types
                                // need an assembly-qualified name.
                                string typeName = moduleNode.Attributes["type"].Value;
                                Type type = Type.GetType(typeName);
                                if (type == null)
                                    throw new Exception(typeName + " does not exist");
                                INewsModule module = Activator.CreateInstance(type) as INewsModule;
                                if (module == null)
                                    throw new Exception(typeName + " does not implement INewsModule");

                                // Each module receives the manager before it is published, which
                                // is where it can attach to AfterNewsThreadChange, plus its own
                                // add element re-parsed as an XElement for reading custom
                                // attributes.
                                module.Init(eventManager, XElement.Parse(moduleNode.OuterXml));
                                eventManager.modules[moduleNode.Attributes["name"].Value] = module;
                            }
                        }
                        instance = eventManager;
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// 新闻创建、更新、删除之后
        /// </summary>
        public event NewsThreadEventHandler AfterNewsThreadChange
        {
            add { Events.AddHandler(EventKey_AfterNewsThreadChange, value); }
            remove { Events.RemoveHandler(EventKey_AfterNewsThreadChange, value); }
        }

        /// <summary>
        /// 引发新闻变化之后的事件
        /// </summary>
        public void ExecuteAfterNewsThreadChangeEvents(NewsThread thread, ObjectState state)
        {
            // The list returns the combined delegate of all handlers added under the key, or null
            // when none are attached; handlers run on the calling thread in subscription order,
            // and an exception in one stops the rest.
            NewsThreadEventHandler handler = Events[EventKey_AfterNewsThreadChange] as NewsThreadEventHandler;
            if (handler != null)
                handler(thread, new GlobalEventArgs(state, ApplicationIDs.Instance().News()));
        }
    }
}
