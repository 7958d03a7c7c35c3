/*
 * Lazily builds a single manager for supporting-service events such as private messages,
 * invitations, guestbook posts, ratings and site category merges, loading each module listed under
 * DalroNia/ServiceModules in PRIBENIX.config. Each module receives the manager and an XElement
 * copy of its add element and subscribes during Init; only then is the manager published.
 * Subscriptions live in one EventHandlerList keyed by private static objects. The Execute methods
 * look up the combined delegate and call it synchronously when any handler exists, so a throwing
 * handler stops later ones and reaches the caller. The guestbook, rating and merge raisers are
 * internal, so only this assembly can call them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Linq;

using DalroNia.Configuration;

namespace DalroNia.Common
{
    /// <summary>
    /// 服务事件管理器：加载 PRIBENIX.config 中 DalroNia/ServiceModules 注册的模块，并引发应用支撑服务（评分、推荐、邀请、私信等）的事件
    /// </summary>
    public class ServiceEventManager
    {
        private static ServiceEventManager _instance = null;
        private static readonly object sync = new object();

        private readonly EventHandlerList Events = new EventHandlerList();
        /// <summary>
        /// Loaded modules by name attribute; a repeated name replaces the entry but leaves the
        /// earlier module's subscriptions in place.
        /// </summary>
        private readonly Dictionary<string, IServiceModule> modules = new Dictionary<string, IServiceModule>();

        private ServiceEventManager()
        {
        }

        /// <summary>
        /// 获取实例（首次调用时加载模块）
        /// </summary>
        public static ServiceEventManager Instance()
        {
            // Double-checked locking: only the first caller inside the lock loads modules, and
            // later callers return the cached instance without locking.
            if (_instance == null)
            {
                lock (sync)
                {
                    if (_instance == null)
                    {
                        ServiceEventManager manager = new ServiceEventManager();
                        // When the section is null, the manager is published with no modules.
                        XmlNode modulesSection = PRIBENIXConfig.Instance().GetConfigSection("DalroNia/ServiceModules");
                        if (modulesSection != null)
                        {
                            foreach (XmlNode moduleNode in modulesSection.ChildNodes)
                            {
                                if (moduleNode.NodeType != XmlNodeType.Element || moduleNode.Name != "add")
                                    continue;

                                // A missing type or name attribute throws NullReferenceException;
                                // that and any other loading exception leave _instance null, so
                                // the next call retries the full load.
                                string attribType = moduleNode.Attributes["type"].Value;
                                // Needs an assembly-qualified name unless the type is in the
                                // executing assembly or mscorlib.
                                Type moduleType = Type.GetType(attribType);
                                if (moduleType == null)
                                    throw new Exception(attribType + " does not exist");

                                IServiceModule module = Activator.CreateInstance(moduleType) as IServiceModule;
                                if (module == null)
                                    throw new Exception(attribType + " does not implement IServiceModule or is not configured correctly");

                                // XElement.Parse of OuterXml builds a separate tree, so a module's
                                // edits to it don't touch the configuration document.
                                module.Init(manager, XElement.Parse(moduleNode.OuterXml));
                                manager.modules[moduleNode.Attributes["name"].Value] = module;
                            }
                        }
                        _instance = manager;
                    }
                }
            }
            return _instance;
        }

        #region 私信与邀请的事件

        /// <summary>
        /// One identity object per event; add, remove and Execute must use the same key.
        /// </summary>
        private static readonly object EventKey_NewPrivateMessage = new object();
        private static readonly object EventKey_ReplyPrivateMessage = new object();
        private static readonly object EventKey_InvitationStatusChange = new object();

        /// <summary>
        /// 发送新私信之后
        /// </summary>
        public event PrivateMessageEventHandler NewPrivateMessage
        {
            add { Events.AddHandler(EventKey_NewPrivateMessage, value); }
            remove { Events.RemoveHandler(EventKey_NewPrivateMessage, value); }
        }

        /// <summary>
        /// 回复私信之后
        /// </summary>
        public event PrivateMessageEventHandler ReplyPrivateMessage
        {
            add { Events.AddHandler(EventKey_ReplyPrivateMessage, value); }
            remove { Events.RemoveHandler(EventKey_ReplyPrivateMessage, value); }
        }

        /// <summary>
        /// 邀请的状态改变之后
        /// </summary>
        public event InvitationEventHandler InvitationStatusChange
        {
            add { Events.AddHandler(EventKey_InvitationStatusChange, value); }
            remove { Events.RemoveHandler(EventKey_InvitationStatusChange, value); }
        }

        /// <summary>
        /// 引发新私信事件
        /// </summary>
        public void ExecuteNewPrivateMessage(PrivateMessage pm, PrivateMessagePost post)
        {
            // Reported as ObjectState.Create with the application ID returned by
            // ApplicationIDs.Instance().User().
            PrivateMessageEventHandler handler = Events[EventKey_NewPrivateMessage] as PrivateMessageEventHandler;
            if (handler != null)
                handler(pm, post, new GlobalEventArgs(ObjectState.Create, ApplicationIDs.Instance().User()));
        }

        /// <summary>
        /// 引发回复私信事件
        /// </summary>
        public void ExecuteReplyPrivateMessage(PrivateMessage pm, PrivateMessagePost post)
        {
            // Replies are also reported as ObjectState.Create, not Update.
            PrivateMessageEventHandler handler = Events[EventKey_ReplyPrivateMessage] as PrivateMessageEventHandler;
            if (handler != null)
                handler(pm, post, new GlobalEventArgs(ObjectState.Create, ApplicationIDs.Instance().User()));
        }

        #endregion

        #region 应用支撑服务的事件（留言、评分、站点分类合并）

        /// <summary>
        /// Keys for the guestbook, rating and merge events, kept apart from the private-message
        /// keys in the same EventHandlerList.
        /// </summary>
        private static readonly object EventKey_BeforeGuestbookPostChange = new object();
        private static readonly object EventKey_AfterGuestbookPostChange = new object();
        private static readonly object EventKey_Rate = new object();
        private static readonly object EventKey_BeforeSiteCategoryMerge = new object();

        /// <summary>
        /// 留言创建/修改/删除之前
        /// </summary>
        public event DalroNia.Application.GuestbookPostEventHandler BeforeGuestbookPostChange
        {
            add { Events.AddHandler(EventKey_BeforeGuestbookPostChange, value); }
            remove { Events.RemoveHandler(EventKey_BeforeGuestbookPostChange, value); }
        }

        /// <summary>
        /// 留言创建/修改/删除之后
        /// </summary>
        public event DalroNia.Application.GuestbookPostEventHandler AfterGuestbookPostChange
        {
            add { Events.AddHandler(EventKey_AfterGuestbookPostChange, value); }
            remove { Events.RemoveHandler(EventKey_AfterGuestbookPostChange, value); }
        }

        /// <summary>
        /// 评分
        /// </summary>
        public event DalroNia.Application.RateEventHandler Rate
        {
            add { Events.AddHandler(EventKey_Rate, value); }
            remove { Events.RemoveHandler(EventKey_Rate, value); }
        }

        /// <summary>
        /// 合并站点分类之前
        /// </summary>
        public event DalroNia.Application.SiteCategoryMoveOrMergeEventHandler BeforeSiteCategoryMerge
        {
            add { Events.AddHandler(EventKey_BeforeSiteCategoryMerge, value); }
            remove { Events.RemoveHandler(EventKey_BeforeSiteCategoryMerge, value); }
        }

        /// <summary>
        /// The caller's GlobalEventArgs is passed through unchanged, so the caller sets the state
        /// and application ID.
        /// </summary>
        internal void ExecuteBeforeGuestbookPostChange(DalroNia.Application.GuestbookPost post, GlobalEventArgs e)
        {
            DalroNia.Application.GuestbookPostEventHandler handler = Events[EventKey_BeforeGuestbookPostChange] as DalroNia.Application.GuestbookPostEventHandler;
            if (handler != null) handler(post, e);
        }

        /// <summary>
        /// Same as the before event, but for the after-change subscribers.
        /// </summary>
        internal void ExecuteAfterGuestbookPostChange(DalroNia.Application.GuestbookPost post, GlobalEventArgs e)
        {
            DalroNia.Application.GuestbookPostEventHandler handler = Events[EventKey_AfterGuestbookPostChange] as DalroNia.Application.GuestbookPostEventHandler;
            if (handler != null) handler(post, e);
        }

        internal void ExecuteRateEvents(DalroNia.Application.Rating rating, int applicationID)
        {
            // Ratings are always reported as ObjectState.Update with the caller's application ID.
            DalroNia.Application.RateEventHandler handler = Events[EventKey_Rate] as DalroNia.Application.RateEventHandler;
            if (handler != null) handler(rating, new GlobalEventArgs(ObjectState.Update, applicationID));
        }

        internal void ExecuteBeforeSiteCategoryMerge(DalroNia.Application.SiteCategory fromSiteCategory, DalroNia.Application.SiteCategory toSiteCategory)
        {
            // Handlers receive the source category first, then the target.
            DalroNia.Application.SiteCategoryMoveOrMergeEventHandler handler = Events[EventKey_BeforeSiteCategoryMerge] as DalroNia.Application.SiteCategoryMoveOrMergeEventHandler;
            if (handler != null) handler(fromSiteCategory, toSiteCategory);
        }

        #endregion
    }
}
