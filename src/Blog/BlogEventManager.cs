/*
 * Loads the blog extension modules listed under DalroNia/BlogEventExtensionModules in the
 * configuration and dispatches four blog events to the handlers they attach. The first call to
 * Instance() creates the manager, instantiates each configured module by type name and calls its
 * Init with the manager and the module's XML, which lets the module subscribe through the public
 * event accessors. The internal Execute methods fetch the combined delegate for an event key and
 * invoke it with GlobalEventArgs built from the object state and ApplicationIDs.Instance().Blog().
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Linq;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Blog
{
    /// <summary>
    /// 博客事件管理器：加载 PRIBENIX.config 中 BlogEventExtensionModules 的模块，并分发博客事件
    /// </summary>
    public class BlogEventManager
    {
        #region event keys
        /// <summary>
        /// Each new object() is a distinct identity, so handlers of different events never share an
        /// entry in the EventHandlerList.
        /// </summary>
        private static object EventKey_BeforeWeblogChange = new object();
        private static object EventKey_AfterWeblogChange = new object();
        private static object EventKey_AfterBlogThreadChange = new object();
        private static object EventKey_AfterBlogCommentChange = new object();
        #endregion

        private EventHandlerList Events = new EventHandlerList();

        private static BlogEventManager instance = null;
        private static readonly object sync = new object();

        #region Instance
        internal static BlogEventManager Instance()
        {
            // Double-checked locking: the outer test skips the lock once the manager is loaded,
            // and the inner test stops a thread that waited on the lock from loading the modules a
            // second time.
            if (instance == null)
            {
                lock (sync)
                {
                    if (instance == null)
                    {
                        // Modules register on this local manager, which is published to instance
                        // only after every module's Init succeeds. If any step throws, instance
                        // stays null and the next call starts over with a fresh manager.
                        BlogEventManager manager = new BlogEventManager();
                        XmlNode modulesSection = PRIBENIXConfig.Instance().GetConfigSection("DalroNia/BlogEventExtensionModules");
                        if (modulesSection != null)
                        {
                            foreach (XmlNode moduleNode in modulesSection.ChildNodes)
                            {
                                // Only add elements count; comments, whitespace and elements with
                                // other names are skipped.
                                if (moduleNode.NodeType != XmlNodeType.Element || moduleNode.Name != "add")
                                    continue;
                                string attribType = moduleNode.Attributes["type"].Value;
                                // Type.GetType needs an assembly-qualified name unless the type is
                                // in the calling assembly or mscorlib; a null result stops loading
                                // with an exception.
                                Type moduleType = Type.GetType(attribType);
                                if (moduleType == null) throw new Exception(attribType + " does not exist");
                                IBlogModule module = Activator.CreateInstance(moduleType) as IBlogModule;
                                if (module == null) throw new Exception(attribType + " does not implement IBlogModule or is not configured correctly");
                                // Each module receives its own add element re-parsed as an
                                // XElement, so it can read extra attributes from it.
                                module.Init(manager, XElement.Parse(moduleNode.OuterXml));
                            }
                        }
                        instance = manager;
                    }
                }
            }
            return instance;
        }
        #endregion

        #region events
        public event WeblogEventHandler BeforeWeblogChange
        {
            add { Events.AddHandler(EventKey_BeforeWeblogChange, value); }
            remove { Events.RemoveHandler(EventKey_BeforeWeblogChange, value); }
        }

        public event WeblogEventHandler AfterWeblogChange
        {
            add { Events.AddHandler(EventKey_AfterWeblogChange, value); }
            remove { Events.RemoveHandler(EventKey_AfterWeblogChange, value); }
        }

        public event BlogThreadEventHandler AfterBlogThreadChange
        {
            add { Events.AddHandler(EventKey_AfterBlogThreadChange, value); }
            remove { Events.RemoveHandler(EventKey_AfterBlogThreadChange, value); }
        }

        public event BlogPostEventHandler AfterBlogCommentChange
        {
            add { Events.AddHandler(EventKey_AfterBlogCommentChange, value); }
            remove { Events.RemoveHandler(EventKey_AfterBlogCommentChange, value); }
        }
        #endregion

        #region execute
        internal void ExecuteWeblogEvent(object key, Weblog weblog, ObjectState state)
        {
            // Events[key] is null when nothing has subscribed, and the event is then skipped.
            WeblogEventHandler handler = Events[key] as WeblogEventHandler;
            if (handler != null)
                handler(weblog, new GlobalEventArgs(state, ApplicationIDs.Instance().Blog()));
        }

        internal void ExecuteBeforeWeblogChange(Weblog weblog, ObjectState state)
        {
            ExecuteWeblogEvent(EventKey_BeforeWeblogChange, weblog, state);
        }

        internal void ExecuteAfterWeblogChange(Weblog weblog, ObjectState state)
        {
            ExecuteWeblogEvent(EventKey_AfterWeblogChange, weblog, state);
        }

        internal void ExecuteAfterBlogThreadChange(BlogThread thread, ObjectState state)
        {
            BlogThreadEventHandler handler = Events[EventKey_AfterBlogThreadChange] as BlogThreadEventHandler;
            if (handler != null)
                handler(thread, new GlobalEventArgs(state, ApplicationIDs.Instance().Blog()));
        }

        internal void ExecuteAfterBlogCommentChange(BlogComment comment, ObjectState state)
        {
            BlogPostEventHandler handler = Events[EventKey_AfterBlogCommentChange] as BlogPostEventHandler;
            if (handler != null)
                handler(comment, new GlobalEventArgs(state, ApplicationIDs.Instance().Blog()));
        }
        #endregion
    }
}
