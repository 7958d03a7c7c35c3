/*
 * Lazily builds a single manager, loading each module listed under DalroNia/GlobalModules in
 * PRIBENIX.config and letting it subscribe through the manager's events before the instance is
 * published. Subscriptions are stored in one EventHandlerList keyed by private static objects, one
 * per event. Callers raise events through the Execute methods, which look up the combined delegate
 * for a key and invoke it only when at least one handler is registered. Handlers run synchronously
 * in subscription order on the caller's thread, so an exception from one stops the rest and
 * reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using DalroNia.Configuration;

namespace DalroNia.Common
{
    /// <summary>
    /// 全局事件管理器：加载 PRIBENIX.config 中 DalroNia/GlobalModules 注册的模块，并引发全局事件
    /// </summary>
    public class GlobalEventManager
    {
        private static GlobalEventManager _instance = null;
        private static readonly object sync = new object();

        /// <summary>
        /// Holds the multicast delegate for each event; a key with no subscribers yields null.
        /// </summary>
        private readonly EventHandlerList Events = new EventHandlerList();
        /// <summary>
        /// Loaded modules by their configured name attribute; a repeated name replaces the entry,
        /// but the earlier module's Init has already run and its subscriptions remain.
        /// </summary>
        private readonly Dictionary<string, IGlobalModule> modules = new Dictionary<string, IGlobalModule>();

        /// <summary>
        /// Each event gets its own identity object, so add, remove and the Execute methods address
        /// the same EventHandlerList slot.
        /// </summary>
        private static readonly object EventKey_PRIBENIXException = new object();
        private static readonly object EventKey_NewInvitation = new object();
        private static readonly object EventKey_AfterUserChange = new object();
        private static readonly object EventKey_UpdateAvatar = new object();
        private static readonly object EventKey_UserDelete = new object();
        private static readonly object EventKey_UserDeleteAndReassignContent = new object();
        private static readonly object EventKey_UserRankChange = new object();

        private GlobalEventManager()
        {
        }

        /// <summary>
        /// 获取实例（首次调用时加载模块）
        /// </summary>
        public static GlobalEventManager Instance()
        {
            // Double-checked: the unlocked test avoids the lock once loading is done, and the
            // second test inside the lock stops two threads from both loading modules.
            if (_instance == null)
            {
                lock (sync)
                {
                    if (_instance == null)
                    {
                        // Modules subscribe on this local manager; _instance is set only after
                        // every module has initialised.
                        GlobalEventManager manager = new GlobalEventManager();
                        XmlNode modulesSection = PRIBENIXConfig.Instance().GetConfigSection("DalroNia/GlobalModules");
                        if (modulesSection != null)
                        {
                            foreach (XmlNode moduleNode in modulesSection.ChildNodes)
                            {
                                // Comments, whitespace and elements other than add are ignored.
                                if (moduleNode.NodeType != XmlNodeType.Element || moduleNode.Name != "add")
                                    continue;

                                // An add element without a type or name attribute throws
                                // NullReferenceException here or below.
                                string attribType = moduleNode.Attributes["type"].Value;
                                // Type.GetType needs an assembly-qualified name unless the type is
                                // in the executing assembly or mscorlib.
                                Type moduleType = Type.GetType(attribType);
                                // Any exception during loading leaves _instance null, so the next
                                // Instance call starts the whole load again and runs Init on fresh
                                // modules.
                                if (moduleType == null)
                                    throw new Exception(attribType + " does not exist");

                                // Requires a public parameterless constructor; a type that doesn't
                                // implement IGlobalModule becomes null through as.
                                IGlobalModule module = Activator.CreateInstance(moduleType) as IGlobalModule;
                                if (module == null)
                                    throw new Exception(attribType + " does not implement IGlobalModule or is not configured correctly");

                                module.Init(manager, moduleNode);
                                manager.modules[moduleNode.Attributes["name"].Value] = module;
                            }
                        }
                        _instance = manager;
                    }
                }
            }
            return _instance;
        }

        #region Events

        /// <summary>
        /// 发生平台异常
        /// </summary>
        public event PRIBENIXExceptionHandler PRIBENIXException
        {
            // Subscriptions under the same key combine into one multicast delegate.
            add { Events.AddHandler(EventKey_PRIBENIXException, value); }
            remove { Events.RemoveHandler(EventKey_PRIBENIXException, value); }
        }

        /// <summary>
        /// 发出新邀请（如邀请加入群组）
        /// </summary>
        public event InvitationEventHandler NewInvitation
        {
            add { Events.AddHandler(EventKey_NewInvitation, value); }
            remove { Events.RemoveHandler(EventKey_NewInvitation, value); }
        }

        /// <summary>
        /// 用户创建、更新、删除之后
        /// </summary>
        public event UserEventHandler AfterUserChange
        {
            add { Events.AddHandler(EventKey_AfterUserChange, value); }
            remove { Events.RemoveHandler(EventKey_AfterUserChange, value); }
        }

        /// <summary>
        /// 用户更新头像之后
        /// </summary>
        public event UserEventHandler UpdateAvatar
        {
            add { Events.AddHandler(EventKey_UpdateAvatar, value); }
            remove { Events.RemoveHandler(EventKey_UpdateAvatar, value); }
        }

        /// <summary>
        /// 删除用户（同时删除其内容）
        /// </summary>
        public event UserDeleteEventHandler UserDelete
        {
            add { Events.AddHandler(EventKey_UserDelete, value); }
            remove { Events.RemoveHandler(EventKey_UserDelete, value); }
        }

        /// <summary>
        /// 删除用户，其内容转给另一用户
        /// </summary>
        public event UserDeleteEventHandler UserDeleteAndReassignContent
        {
            add { Events.AddHandler(EventKey_UserDeleteAndReassignContent, value); }
            remove { Events.RemoveHandler(EventKey_UserDeleteAndReassignContent, value); }
        }

        /// <summary>
        /// 用户等级变化之后
        /// </summary>
        public event UserRankChangedHandler UserRankChange
        {
            add { Events.AddHandler(EventKey_UserRankChange, value); }
            remove { Events.RemoveHandler(EventKey_UserRankChange, value); }
        }

        private static readonly object EventKey_RecommendedItemChange = new object();

        /// <summary>
        /// 推荐内容改变之后
        /// </summary>
        public event RecommendedItemEventHandler RecommendedItemChange
        {
            add { Events.AddHandler(EventKey_RecommendedItemChange, value); }
            remove { Events.RemoveHandler(EventKey_RecommendedItemChange, value); }
        }

        #endregion

        #region Execute Events

        /// <summary>
        /// 引发平台异常事件
        /// </summary>
        public void ExecutePRIBENIXException(PRIBENIXException exception)
        {
            // Handlers receive args with ObjectState.None and application ID 0.
            PRIBENIXExceptionHandler handler = Events[EventKey_PRIBENIXException] as PRIBENIXExceptionHandler;
            if (handler != null)
                handler(exception, new GlobalEventArgs());
        }

        /// <summary>
        /// 引发用户变更事件
        /// </summary>
        public void ExecuteAfterUserChange(User user, ObjectState state)
        {
            // The given state is passed through; the application ID is 0.
            UserEventHandler handler = Events[EventKey_AfterUserChange] as UserEventHandler;
            if (handler != null)
                handler(user, new GlobalEventArgs(state));
        }

        /// <summary>
        /// 引发更新头像事件
        /// </summary>
        public void ExecuteUpdateAvatar(User user)
        {
            // Always reports ObjectState.Update with application ID 0.
            UserEventHandler handler = Events[EventKey_UpdateAvatar] as UserEventHandler;
            if (handler != null)
                handler(user, new GlobalEventArgs(ObjectState.Update));
        }

        /// <summary>
        /// 引发删除用户事件：指定接管用户时引发 UserDeleteAndReassignContent，否则引发 UserDelete
        /// </summary>
        public void ExecuteUserDelete(User user, string reassignUserName)
        {
            // A null or empty name selects UserDelete, while a name such as "editor" selects
            // UserDeleteAndReassignContent; handlers of the other event are not called, and the
            // name is passed on unchanged.
            object key = string.IsNullOrEmpty(reassignUserName) ? EventKey_UserDelete : EventKey_UserDeleteAndReassignContent;
            UserDeleteEventHandler handler = Events[key] as UserDeleteEventHandler;
            if (handler != null)
                handler(user, reassignUserName);
        }

        /// <summary>
        /// 引发用户等级变化事件
        /// </summary>
        public void ExecuteUserRankChange(User user, int oldRank)
        {
            // oldRank is forwarded unchanged.
            UserRankChangedHandler handler = Events[EventKey_UserRankChange] as UserRankChangedHandler;
            if (handler != null)
                handler(user, oldRank);
        }

        #endregion
    }
}
