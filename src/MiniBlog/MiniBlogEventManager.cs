/*
 * Provides one process-wide hub that raises MiniBlog thread, body, comment and point-change
 * notifications, and loads extension modules from configuration on first access. Instance() builds
 * the object under a lock and reads the eventExtensionModules element. It creates each listed
 * module and calls its Init with the hub, so modules can subscribe to the public events before the
 * instance is published. Subscriptions live in one EventHandlerList keyed by static objects. The
 * internal Execute methods look up the delegate for a key and invoke it with GlobalEventArgs built
 * from the object state and the MiniBlog application ID; with no subscriber nothing runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using DalroNia.Common;
using DalroNia.Framework;
using DalroNia.Configuration;

namespace DalroNia.MiniBlog
{
    public class MiniBlogEventManager
    {
        /// <summary>
        /// Single store for every subscription; AddHandler on a key that already has handlers
        /// combines the new delegate with them, so several modules can listen to one event.
        /// </summary>
        private EventHandlerList Events = new EventHandlerList();

        /// <summary>
        /// Modules by configured name; within this class it is used only while Instance() parses
        /// configuration, so later clear, remove and add entries can act on earlier ones.
        /// </summary>
        private Dictionary<string, IMiniBlogModule> modules = new Dictionary<string, IMiniBlogModule>();

        /// <summary>
        /// Private so that the only instance comes from Instance().
        /// </summary>
        private MiniBlogEventManager()
        { }

        private static MiniBlogEventManager _self = null;

        private static readonly object lockObject = new object();

        /// <summary>
        /// The outer check skips the lock once the hub exists; the inner check, taken under the
        /// lock, stops two threads that both saw null from parsing the configuration twice.
        /// </summary>
        internal static MiniBlogEventManager Instance()
        {
            if (_self == null)
            {
                lock (lockObject)
                {
                    if (_self == null)
                    {
                        var self = new MiniBlogEventManager();

                        // Without this element the hub is still returned, with no modules loaded.
                        var elem = MiniBlogConfiguration.Instance().ApplicationElement.Element("eventExtensionModules");
                        if (elem != null)
                        {
                            // Entries are applied in document order, so add A, add B, clear, add C
                            // leaves only C in the dictionary.
                            foreach (var el in elem.Elements())
                            {
                                if(el.NodeType != System.Xml.XmlNodeType.Comment)
                                {
                                    // Element names other than clear, remove and add fall through
                                    // the switch and are ignored.
                                    switch(el.Name.LocalName)
                                    {
                                    case "clear":
                                        self.modules.Clear();
                                        break;
                                    case "remove":
                                        {
                                            // A missing name attribute makes .Value throw;
                                            // removing a name that was never added is skipped.
                                            var name = el.Attribute("name").Value;
                                            if (self.modules.ContainsKey(name)) self.modules.Remove(name);
                                        }
                                        break;
                                    case "add":
                                        {
                                            var name = el.Attribute("name").Value;
                                            var type = el.Attribute("type").Value;

                                            // Type.GetType returns null for a name it cannot
                                            // resolve, which the else branch turns into an
                                            // exception.
                                            Type moduleType = Type.GetType(type);
                                            if (moduleType != null)
                                            {
                                                var module = Activator.CreateInstance(moduleType) as IMiniBlogModule;
                                                // The as cast yields null when the created object is
                                                // not an IMiniBlogModule, reported here with the
                                                // type name.
                                                if (module == null) throw new Exception(type + " does not implement IMiniBlogModule or is not configured correctly");

                                                // The add element, with its attributes and children,
                                                // is converted to an XmlNode so the module can read
                                                // its own settings; Init runs before the module is
                                                // stored and before _self is set.
                                                module.Init(self, new System.Xml.XmlDocument().ReadNode(el.CreateReader()));
                                                // The indexer lets a later add with the same name
                                                // replace the earlier module; the replaced module's
                                                // Init has already run, and removing it from the
                                                // dictionary does not touch Events.
                                                self.modules[name] = module;
                                            }
                                            else
                                            {
                                                // Any exception thrown during parsing leaves _self
                                                // null, so the next call to Instance() reads the
                                                // whole configuration again.
                                                throw new Exception(type + " does not exist");
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        // Published only after every entry has been processed, so callers never
                        // get a hub whose modules are half loaded.
                        _self = self;
                    }
                }
            }

            return _self;
        }

        #region Declare Events Of Thread

        /// <summary>
        /// Keys matter only by reference identity; being static, they are shared by every instance.
        /// </summary>
        private static object EventKey_BeforMiniBlogThreadChange = new object();
        private static object EventKey_AfterMiniBlogThreadChange = new object();
        private static object EventKey_BeforMiniBlogCommentChange = new object();
        private static object EventKey_AfterMiniBlogCommentChange = new object();
        private static object EventKey_BeforMiniBlogBodyChange = new object();
        private static object EventKey_AfterPointChangeOfMiniBlogThread = new object();
        private static object EventKey_AfterPointChangeOfMiniBlogComment = new object();

        public event MiniBlogThreadEventHandler BeforMiniBlogThreadChange
        {
            add { Events.AddHandler(EventKey_BeforMiniBlogThreadChange, value); }
            remove { Events.RemoveHandler(EventKey_BeforMiniBlogThreadChange, value); }
        }

        public event MiniBlogThreadEventHandler AfterMiniBlogThreadChange
        {
            add { Events.AddHandler(EventKey_AfterMiniBlogThreadChange, value); }
            remove { Events.RemoveHandler(EventKey_AfterMiniBlogThreadChange, value); }
        }

        public event MiniBlogBodyEventHandler BeforMiniBlogBodyChange
        {
            add { Events.AddHandler(EventKey_BeforMiniBlogBodyChange, value); }
            remove { Events.RemoveHandler(EventKey_BeforMiniBlogBodyChange, value); }
        }

        public event PointChangeOfMiniBlogThreadHandler AfterPointChangeOfMiniBlogThread
        {
            add { Events.AddHandler(EventKey_AfterPointChangeOfMiniBlogThread, value); }
            remove { Events.RemoveHandler(EventKey_AfterPointChangeOfMiniBlogThread, value); }
        }

        #endregion

        #region Execute Activity Events

        internal void ExecuteBeforMiniBlogThreadChange(MiniBlogThread thread, ObjectState objectState)
        {
            ExecuteMiniBlogThreadEvent(EventKey_BeforMiniBlogThreadChange, thread, objectState);
        }

        internal void ExecuteAfterMiniBlogThreadChange(MiniBlogThread thread, ObjectState objectState)
        {
            ExecuteMiniBlogThreadEvent(EventKey_AfterMiniBlogThreadChange, thread, objectState);
        }

        /// <summary>
        /// Returns the list produced by the subscribed handlers, or an empty list when there are
        /// none.
        /// </summary>
        internal List<int> ExecuteBeforMiniBlogBodyChange(MiniBlogThread thread, ObjectState objectState)
        {
            return ExecuteMiniBlogBodyEvent(EventKey_BeforMiniBlogBodyChange, thread, objectState);
        }

        protected void ExecuteMiniBlogThreadEvent(object EventKey, MiniBlogThread post, ObjectState objectState)
        {
            MiniBlogThreadEventHandler eh = Events[EventKey] as MiniBlogThreadEventHandler;
            // Events[key] is null when nothing is subscribed, so the call is skipped.
            if (eh != null) eh(post, new GlobalEventArgs(objectState, ApplicationIDs.Instance().MiniBlog()));
        }

        protected List<int> ExecuteMiniBlogBodyEvent(object EventKey, MiniBlogThread post, ObjectState objectState)
        {
            MiniBlogBodyEventHandler eh = Events[EventKey] as MiniBlogBodyEventHandler;
            // With several subscribers the multicast call returns only the list from the last
            // handler invoked; the other handlers still run but their lists are not returned.
            if (eh != null) return eh(post, new GlobalEventArgs(objectState, ApplicationIDs.Instance().MiniBlog()));

            return new List<int>();
        }

        internal void ExecutePointChangeOfMiniBlogThreadEvents(MiniBlogThread thread, ObjectState state, UserPointDirection userPointDirection)
        {
            ExecutePointChangeOfMiniBlogThreadEvent(EventKey_AfterPointChangeOfMiniBlogThread, thread, state, userPointDirection);
        }

        /// <summary>
        /// Same lookup pattern as the thread events, with the up or down direction passed beside
        /// the event args.
        /// </summary>
        protected void ExecutePointChangeOfMiniBlogThreadEvent(object eventKey, MiniBlogThread thread, ObjectState state, UserPointDirection userPointDirection)
        {
            var eh = Events[eventKey] as PointChangeOfMiniBlogThreadHandler;
            if (eh != null)
            {
                eh(thread, new GlobalEventArgs(state, ApplicationIDs.Instance().MiniBlog()), userPointDirection);
            }
        }

        #endregion

        #region Declare Events Of Comment

        public event MiniBlogCommentEventHandler BeforMiniBlogCommentChange
        {
            add { Events.AddHandler(EventKey_BeforMiniBlogCommentChange, value); }
            remove { Events.RemoveHandler(EventKey_BeforMiniBlogCommentChange, value); }
        }

        public event MiniBlogCommentEventHandler AfterMiniBlogCommentChange
        {
            add { Events.AddHandler(EventKey_AfterMiniBlogCommentChange, value); }
            remove { Events.RemoveHandler(EventKey_AfterMiniBlogCommentChange, value); }
        }

        public event PointChangeOfMiniBlogCommentHandler AfterPointChangeOfMiniBlogComent
        {
            add { Events.AddHandler(EventKey_AfterPointChangeOfMiniBlogComment, value); }
            remove { Events.RemoveHandler(EventKey_AfterPointChangeOfMiniBlogComment, value); }
        }

        #endregion

        #region Execute Activity Events

        internal void ExecuteBeforMiniBlogCommentChange(MiniBlogComment comment, ObjectState objectState)
        {
            ExecuteMiniBlogCommentEvent(EventKey_BeforMiniBlogCommentChange, comment, objectState);
        }

        internal void ExecuteAfterMiniBlogCommentChange(MiniBlogComment comment, ObjectState objectState)
        {
            ExecuteMiniBlogCommentEvent(EventKey_AfterMiniBlogCommentChange, comment, objectState);
        }

        /// <summary>
        /// Comment events share one handler type, so the before and after wrappers differ only in
        /// the key they pass.
        /// </summary>
        protected void ExecuteMiniBlogCommentEvent(object EventKey, MiniBlogComment comment, ObjectState objectState)
        {
            MiniBlogCommentEventHandler eh = Events[EventKey] as MiniBlogCommentEventHandler;
            if (eh != null) eh(comment, new GlobalEventArgs(objectState, ApplicationIDs.Instance().MiniBlog()));
        }

        internal void ExecutePointChangeOfMiniBlogCommentEvents(MiniBlogComment comment, ObjectState state, UserPointDirection userPointDirection)
        {
            ExecutePointChangeOfMiniBlogCommentEvent(EventKey_AfterPointChangeOfMiniBlogComment, comment, state, userPointDirection);
        }

        /// <summary>
        /// Invokes the comment point-change handlers with the same args construction as the thread
        /// version.
        /// </summary>
        protected void ExecutePointChangeOfMiniBlogCommentEvent(object eventKey, MiniBlogComment comment, ObjectState state, UserPointDirection userPointDirection)
        {
            var eh = Events[eventKey] as PointChangeOfMiniBlogCommentHandler;
            if (eh != null)
            {
                eh(comment, new GlobalEventArgs(state, ApplicationIDs.Instance().MiniBlog()), userPointDirection);
            }
        }

        #endregion
    }
}
