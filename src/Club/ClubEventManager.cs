/*
 * Lazily builds a process-wide event hub for club changes and application commends. On first use
 * it reads the DalroNia/ClubModules config section, creates each listed module type and lets it
 * subscribe through Init. Handlers live in an EventHandlerList, with one private static key object
 * per event. Each Execute method looks up the combined delegate for its key and invokes it if any
 * handler is registered; ClubEvents is the public entry point for the commend events.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Club
{
    /// <summary>
    /// 群组事件管理器：加载 PRIBENIX.config 中 DalroNia/ClubModules 注册的模块，并引发群组的事件
    /// </summary>
    public class ClubEventManager
    {
        /// <summary>
        /// Assigned only after every module has been initialised, so the unlocked null check in
        /// Instance() keeps seeing null until loading has finished.
        /// </summary>
        private static ClubEventManager _instance = null;
        private static readonly object sync = new object();

        /// <summary>
        /// Holds one multicast delegate per event key; AddHandler combines delegates and
        /// RemoveHandler takes one out.
        /// </summary>
        private readonly EventHandlerList Events = new EventHandlerList();
        /// <summary>
        /// Modules by their config 'name' attribute; a repeated name overwrites the earlier entry,
        /// though both modules have already been initialised.
        /// </summary>
        private readonly Dictionary<string, IClubModule> modules = new Dictionary<string, IClubModule>();

        /// <summary>
        /// Distinct object identities used only as keys into Events.
        /// </summary>
        private static readonly object EventKey_BeforeClubChange = new object();
        private static readonly object EventKey_AfterClubChange = new object();
        private static readonly object EventKey_BeforeApplicationCommend = new object();
        private static readonly object EventKey_AfterApplicationCommend = new object();
        private static readonly object EventKey_SetClubApplicationCommendSpecial = new object();

        private ClubEventManager()
        {
        }

        /// <summary>
        /// 获取实例（首次调用时加载模块）
        /// </summary>
        public static ClubEventManager Instance()
        {
            // Double-checked locking: the outer check skips the lock once loaded, and the inner
            // one stops a thread that waited on the lock from loading the modules a second time.
            if (_instance == null)
            {
                lock (sync)
                {
                    if (_instance == null)
                    {
                        ClubEventManager manager = new ClubEventManager();
                        XmlNode modulesSection = PRIBENIXConfig.Instance().GetConfigSection("DalroNia/ClubModules");
                        if (modulesSection != null)
                        {
                            foreach (XmlNode moduleNode in modulesSection.ChildNodes)
                            {
                                // Only add elements are modules; comments, text and other elements
                                // are skipped.
                                if (moduleNode.NodeType != XmlNodeType.Element || moduleNode.Name != "add")
                                    continue;

                                string attribType = moduleNode.Attributes["type"].Value;
                                // Type.GetType needs an assembly-qualified name unless the type is
                                // in the calling assembly or mscorlib; otherwise it returns null
                                // and the next check throws.
                                Type moduleType = Type.GetType(attribType);
                                if (moduleType == null)
                                    throw new Exception(attribType + " does not exist");

                                // Needs a public parameterless constructor; a type that does not
                                // implement IClubModule gives null from the 'as' cast.
                                IClubModule module = Activator.CreateInstance(moduleType) as IClubModule;
                                if (module == null)
                                    throw new Exception(attribType + " does not implement IClubModule or is not configured correctly");

                                // The module gets the manager and its own config element, so it
                                // can subscribe to events and read its settings; an exception here
                                // aborts loading and leaves _instance null, so the next call
                                // starts over.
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

        #region 事件

        /// <summary>
        /// 群组创建/修改/删除之前
        /// </summary>
        public event ClubEventHandler BeforeClubChange
        {
            add { Events.AddHandler(EventKey_BeforeClubChange, value); }
            remove { Events.RemoveHandler(EventKey_BeforeClubChange, value); }
        }

        /// <summary>
        /// 群组创建/修改/删除之后
        /// </summary>
        public event ClubEventHandler AfterClubChange
        {
            add { Events.AddHandler(EventKey_AfterClubChange, value); }
            remove { Events.RemoveHandler(EventKey_AfterClubChange, value); }
        }

        /// <summary>
        /// 内容推荐到群组之前
        /// </summary>
        public event ClubApplicationCommendEventHandler BeforeApplicationCommend
        {
            add { Events.AddHandler(EventKey_BeforeApplicationCommend, value); }
            remove { Events.RemoveHandler(EventKey_BeforeApplicationCommend, value); }
        }

        /// <summary>
        /// 内容推荐到群组之后
        /// </summary>
        public event ClubApplicationCommendEventHandler AfterApplicationCommend
        {
            add { Events.AddHandler(EventKey_AfterApplicationCommend, value); }
            remove { Events.RemoveHandler(EventKey_AfterApplicationCommend, value); }
        }

        /// <summary>
        /// 推荐到群组的内容设置精华或置顶
        /// </summary>
        public event ClubApplicationCommendSpecialEventHandler SetClubApplicationCommendSpecial
        {
            add { Events.AddHandler(EventKey_SetClubApplicationCommendSpecial, value); }
            remove { Events.RemoveHandler(EventKey_SetClubApplicationCommendSpecial, value); }
        }

        #endregion

        #region 引发事件

        /// <summary>
        /// 引发群组创建/修改/删除之前的事件（删除群组时各应用的模块删除群组的内容）
        /// </summary>
        public void ExecuteBeforeClubChange(Club club, ObjectState state)
        {
            // Events[key] is null when nobody has subscribed, so raising the event with no
            // handlers does nothing; the args carry the state and the Club application ID (101).
            ClubEventHandler handler = Events[EventKey_BeforeClubChange] as ClubEventHandler;
            if (handler != null) handler(club, new GlobalEventArgs(state, ApplicationIDs.Instance().Club()));
        }

        internal void ExecuteBeforeApplicationCommend(ClubApplicationCommend commend, GlobalEventArgs e)
        {
            ClubApplicationCommendEventHandler handler = Events[EventKey_BeforeApplicationCommend] as ClubApplicationCommendEventHandler;
            if (handler != null) handler(commend, e);
        }

        internal void ExecuteAfterApplicationCommend(ClubApplicationCommend commend, GlobalEventArgs e)
        {
            ClubApplicationCommendEventHandler handler = Events[EventKey_AfterApplicationCommend] as ClubApplicationCommendEventHandler;
            if (handler != null) handler(commend, e);
        }

        internal void ExecuteSetClubApplicationCommendSpecial(ClubApplicationCommend commend, ClubApplicationCommendSpecialEventArgs e)
        {
            ClubApplicationCommendSpecialEventHandler handler = Events[EventKey_SetClubApplicationCommendSpecial] as ClubApplicationCommendSpecialEventHandler;
            if (handler != null) handler(commend, e);
        }

        #endregion
    }
}
