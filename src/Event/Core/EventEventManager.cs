/*
 * Holds the event application's handler lists and the modules that subscribe to them. On the first
 * Instance() call, it reads the DalroNia/EventModules section and creates each configured module.
 * Each module gets Init(manager, element) so it can attach its handlers before the manager is
 * published. Each public event stores its handlers in one EventHandlerList under a private key
 * object. The matching Execute method looks up that key and calls the combined handler with a new
 * GlobalEventArgs carrying the given ObjectState and ApplicationIDs.Instance().Event().
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Linq;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Event
{
    /// <summary>
    /// 活动事件管理器：加载 PRIBENIX.config 中 DalroNia/EventModules 注册的模块，并引发活动的事件
    /// </summary>
    public class EventEventManager
    {
        /// <summary>
        /// Assigned only after every module has been initialized, so other threads never see a
        /// manager that is half loaded.
        /// </summary>
        private static EventEventManager _instance = null;
        private static readonly object sync = new object();

        /// <summary>
        /// Holds one multicast delegate per key. AddHandler combines handlers, so they run in the
        /// order they subscribed.
        /// </summary>
        private readonly EventHandlerList Events = new EventHandlerList();
        /// <summary>
        /// Keyed by each module's name attribute. A second module with the same name replaces the
        /// first entry, but the first module's Init has already run, so its handlers stay attached.
        /// </summary>
        private readonly Dictionary<string, IEventModule> modules = new Dictionary<string, IEventModule>();

        /// <summary>
        /// These objects serve only as lookup keys, compared by identity. Each event needs its own
        /// instance, or two events would share one handler list.
        /// </summary>
        private static readonly object EventKey_BeforeEventChange = new object();
        private static readonly object EventKey_AfterEventChange = new object();
        private static readonly object EventKey_BeforeEventMemberChange = new object();
        private static readonly object EventKey_AfterEventMemberChange = new object();
        private static readonly object EventKey_BeforeEventPostChange = new object();
        private static readonly object EventKey_AfterEventPostChange = new object();
        private static readonly object EventKey_BeforEventPhotoChange = new object();
        private static readonly object EventKey_AfterEventPhotoChange = new object();
        private static readonly object EventKey_BeforEventPhotoCommentChange = new object();
        private static readonly object EventKey_AfterEventPhotoCommentChange = new object();
        private static readonly object EventKey_PointChangeOfEventThread = new object();
        private static readonly object EventKey_PointChangeOfEventPhoto = new object();
        private static readonly object EventKey_PointChangeOfEventPhotoComment = new object();
        private static readonly object EventKey_PointChangeOfEventPost = new object();
        private static readonly object EventKey_EventFinished = new object();

        private EventEventManager()
        {
        }

        /// <summary>
        /// 获取实例（首次调用时加载模块）
        /// </summary>
        public static EventEventManager Instance()
        {
            // The check outside the lock skips locking once the manager exists. The check inside
            // the lock stops two threads from both building it.
            if (_instance == null)
            {
                lock (sync)
                {
                    if (_instance == null)
                    {
                        // The manager is built in a local variable, so _instance stays null until
                        // loading finishes. If loading throws, _instance stays null and the next
                        // call runs the whole load again.
                        EventEventManager manager = new EventEventManager();
                        // If the section is missing, the manager is still created, with no modules
                        // and no handlers.
                        XmlNode modulesSection = PRIBENIXConfig.Instance().GetConfigSection("DalroNia/EventModules");
                        if (modulesSection != null)
                        {
                            foreach (XmlNode moduleNode in modulesSection.ChildNodes)
                            {
                                // Skips comments, whitespace and any element other than "add".
                                if (moduleNode.NodeType != XmlNodeType.Element || moduleNode.Name != "add")
                                    continue;

                                // The type attribute is required. If it is absent, the indexer
                                // returns null and reading .Value throws a NullReferenceException.
                                string attribType = moduleNode.Attributes["type"].Value;
                                // Type.GetType returns null when the type cannot be resolved.
                                // Types outside the calling assembly and mscorlib need an
                                // assembly-qualified name.
                                Type moduleType = Type.GetType(attribType);
                                if (moduleType == null)
                                    throw new Exception(attribType + " does not exist");

                                // Passing true lets a non-public parameterless constructor be
                                // used. The as-cast yields null for a type that does not implement
                                // IEventModule.
                                IEventModule module = Activator.CreateInstance(moduleType, true) as IEventModule;
                                if (module == null)
                                    throw new Exception(attribType + " does not implement IEventModule or is not configured correctly");

                                // The module receives its whole "add" element, with attributes and
                                // children, parsed into an XElement. This is where it subscribes
                                // to the events below.
                                module.Init(manager, XElement.Parse(moduleNode.OuterXml));
                                // The name attribute is also required; if it is absent, this line
                                // throws in the same way as the type attribute.
                                manager.modules[moduleNode.Attributes["name"].Value] = module;
                            }
                        }
                        _instance = manager;
                    }
                }
            }
            return _instance;
        }

        #region 事件

        /// <summary>
        /// Each event uses custom add and remove accessors that store handlers in the shared
        /// EventHandlerList under its own key.
        /// </summary>
        public event EventEventHandler BeforeEventChange
        {
            add { Events.AddHandler(EventKey_BeforeEventChange, value); }
            remove { Events.RemoveHandler(EventKey_BeforeEventChange, value); }
        }

        public event EventEventHandler AfterEventChange
        {
            add { Events.AddHandler(EventKey_AfterEventChange, value); }
            remove { Events.RemoveHandler(EventKey_AfterEventChange, value); }
        }

        public event EventMemberEventHandler BeforeEventMemberChange
        {
            add { Events.AddHandler(EventKey_BeforeEventMemberChange, value); }
            remove { Events.RemoveHandler(EventKey_BeforeEventMemberChange, value); }
        }

        public event EventMemberEventHandler AfterEventMemberChange
        {
            add { Events.AddHandler(EventKey_AfterEventMemberChange, value); }
            remove { Events.RemoveHandler(EventKey_AfterEventMemberChange, value); }
        }

        public event EventPostEventHandler BeforeEventPostChange
        {
            add { Events.AddHandler(EventKey_BeforeEventPostChange, value); }
            remove { Events.RemoveHandler(EventKey_BeforeEventPostChange, value); }
        }

        public event EventPostEventHandler AfterEventPostChange
        {
            add { Events.AddHandler(EventKey_AfterEventPostChange, value); }
            remove { Events.RemoveHandler(EventKey_AfterEventPostChange, value); }
        }

        public event EventPhotoEventHandler BeforEventPhotoChange
        {
            add { Events.AddHandler(EventKey_BeforEventPhotoChange, value); }
            remove { Events.RemoveHandler(EventKey_BeforEventPhotoChange, value); }
        }

        public event EventPhotoEventHandler AfterEventPhotoChange
        {
            add { Events.AddHandler(EventKey_AfterEventPhotoChange, value); }
            remove { Events.RemoveHandler(EventKey_AfterEventPhotoChange, value); }
        }

        public event EventPhotoCommentEventHandler BeforEventPhotoCommentChange
        {
            add { Events.AddHandler(EventKey_BeforEventPhotoCommentChange, value); }
            remove { Events.RemoveHandler(EventKey_BeforEventPhotoCommentChange, value); }
        }

        public event EventPhotoCommentEventHandler AfterEventPhotoCommentChange
        {
            add { Events.AddHandler(EventKey_AfterEventPhotoCommentChange, value); }
            remove { Events.RemoveHandler(EventKey_AfterEventPhotoCommentChange, value); }
        }

        public event EventThreadPointEventHandler PointChangeOfEventThread
        {
            add { Events.AddHandler(EventKey_PointChangeOfEventThread, value); }
            remove { Events.RemoveHandler(EventKey_PointChangeOfEventThread, value); }
        }

        public event EventPhotoPointEventHandler PointChangeOfEventPhoto
        {
            add { Events.AddHandler(EventKey_PointChangeOfEventPhoto, value); }
            remove { Events.RemoveHandler(EventKey_PointChangeOfEventPhoto, value); }
        }

        public event EventPhotoCommentPointEventHandler PointChangeOfEventPhotoComment
        {
            add { Events.AddHandler(EventKey_PointChangeOfEventPhotoComment, value); }
            remove { Events.RemoveHandler(EventKey_PointChangeOfEventPhotoComment, value); }
        }

        public event EventPostPointEventHandler PointChangeOfEventPost
        {
            add { Events.AddHandler(EventKey_PointChangeOfEventPost, value); }
            remove { Events.RemoveHandler(EventKey_PointChangeOfEventPost, value); }
        }

        public event EventEventHandler EventFinished
        {
            add { Events.AddHandler(EventKey_EventFinished, value); }
            remove { Events.RemoveHandler(EventKey_EventFinished, value); }
        }

        #endregion

        #region 执行

        /// <summary>
        /// Each Execute method works the same way. The indexer returns null when no handler has
        /// subscribed, and then nothing runs. Otherwise every handler receives the same new
        /// GlobalEventArgs. If a handler throws, later handlers do not run and the exception
        /// reaches the caller.
        /// </summary>
        public void ExecuteBeforEventChangeEvents(EventThread eventThread, ObjectState state)
        {
            EventEventHandler handler = Events[EventKey_BeforeEventChange] as EventEventHandler;
            if (handler != null)
                handler(eventThread, new GlobalEventArgs(state, ApplicationIDs.Instance().Event()));
        }

        public void ExecuteAfterEventChangeEvents(EventThread eventThread, ObjectState state)
        {
            EventEventHandler handler = Events[EventKey_AfterEventChange] as EventEventHandler;
            if (handler != null)
                handler(eventThread, new GlobalEventArgs(state, ApplicationIDs.Instance().Event()));
        }

        public void ExecuteBeforEventMemberChangeEvents(EventMember eventMember, ObjectState state)
        {
            EventMemberEventHandler handler = Events[EventKey_BeforeEventMemberChange] as EventMemberEventHandler;
            if (handler != null)
                handler(eventMember, new GlobalEventArgs(state, ApplicationIDs.Instance().Event()));
        }

        public void ExecuteAfterEventMemberChangeEvents(EventMember eventMember, ObjectState state)
        {
            EventMemberEventHandler handler = Events[EventKey_AfterEventMemberChange] as EventMemberEventHandler;
            if (handler != null)
                handler(eventMember, new GlobalEventArgs(state, ApplicationIDs.Instance().Event()));
        }

        public void ExecuteBeforEventPostChangeEvents(EventPost eventPost, ObjectState state)
        {
            EventPostEventHandler handler = Events[EventKey_BeforeEventPostChange] as EventPostEventHandler;
            if (handler != null)
                handler(eventPost, new GlobalEventArgs(state, ApplicationIDs.Instance().Event()));
        }

        public void ExecuteAfterEventPostChangeEvents(EventPost eventPost, ObjectState state)
        {
            EventPostEventHandler handler = Events[EventKey_AfterEventPostChange] as EventPostEventHandler;
            if (handler != null)
                handler(eventPost, new GlobalEventArgs(state, ApplicationIDs.Instance().Event()));
        }

        public void ExecuteBeforEventPhotoChangeEvents(EventPhoto eventPhoto, ObjectState state)
        {
            EventPhotoEventHandler handler = Events[EventKey_BeforEventPhotoChange] as EventPhotoEventHandler;
            if (handler != null)
                handler(eventPhoto, new GlobalEventArgs(state, ApplicationIDs.Instance().Event()));
        }

        public void ExecuteAfterEventPhotoChangeEvents(EventPhoto eventPhoto, ObjectState state)
        {
            EventPhotoEventHandler handler = Events[EventKey_AfterEventPhotoChange] as EventPhotoEventHandler;
            if (handler != null)
                handler(eventPhoto, new GlobalEventArgs(state, ApplicationIDs.Instance().Event()));
        }

        public void ExecuteBeforEventPhotoCommentChangeEvents(EventPhotoComment eventPhotoComment, ObjectState state)
        {
            EventPhotoCommentEventHandler handler = Events[EventKey_BeforEventPhotoCommentChange] as EventPhotoCommentEventHandler;
            if (handler != null)
                handler(eventPhotoComment, new GlobalEventArgs(state, ApplicationIDs.Instance().Event()));
        }

        public void ExecuteAfterEventPhotoCommentChangeEvents(EventPhotoComment eventPhotoComment, ObjectState state)
        {
            EventPhotoCommentEventHandler handler = Events[EventKey_AfterEventPhotoCommentChange] as EventPhotoCommentEventHandler;
            if (handler != null)
                handler(eventPhotoComment, new GlobalEventArgs(state, ApplicationIDs.Instance().Event()));
        }

        /// <summary>
        /// The point-change methods also pass userPointDirection through unchanged. Handlers use it
        /// to tell whether points are added or taken away.
        /// </summary>
        public void ExecutePointChangeOfEventThreadEvent(EventThread eventThread, ObjectState state, UserPointDirection userPointDirection)
        {
            EventThreadPointEventHandler handler = Events[EventKey_PointChangeOfEventThread] as EventThreadPointEventHandler;
            if (handler != null)
                handler(eventThread, new GlobalEventArgs(state, ApplicationIDs.Instance().Event()), userPointDirection);
        }

        public void ExecutePointChangeOfEventPhotoEvent(EventPhoto eventPhoto, ObjectState state, UserPointDirection userPointDirection)
        {
            EventPhotoPointEventHandler handler = Events[EventKey_PointChangeOfEventPhoto] as EventPhotoPointEventHandler;
            if (handler != null)
                handler(eventPhoto, new GlobalEventArgs(state, ApplicationIDs.Instance().Event()), userPointDirection);
        }

        public void ExecutePointChangeOfEventPhotoCommentEvent(EventPhotoComment eventPhotoComment, ObjectState state, UserPointDirection userPointDirection)
        {
            EventPhotoCommentPointEventHandler handler = Events[EventKey_PointChangeOfEventPhotoComment] as EventPhotoCommentPointEventHandler;
            if (handler != null)
                handler(eventPhotoComment, new GlobalEventArgs(state, ApplicationIDs.Instance().Event()), userPointDirection);
        }

        public void ExecutePointChangeOfEventPostEvent(EventPost eventPost, ObjectState state, UserPointDirection userPointDirection)
        {
            EventPostPointEventHandler handler = Events[EventKey_PointChangeOfEventPost] as EventPostPointEventHandler;
            if (handler != null)
                handler(eventPost, new GlobalEventArgs(state, ApplicationIDs.Instance().Event()), userPointDirection);
        }

        /// <summary>
        /// Finishing an event is always reported as ObjectState.Update, because this method takes
        /// no state argument.
        /// </summary>
        public void ExecuteEventFinishedEvents(EventThread eventThread)
        {
            EventEventHandler handler = Events[EventKey_EventFinished] as EventEventHandler;
            if (handler != null)
                handler(eventThread, new GlobalEventArgs(ObjectState.Update, ApplicationIDs.Instance().Event()));
        }

        #endregion
    }
}
