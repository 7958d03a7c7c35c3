/*
 * Loads the file event modules registered under DalroNia/FileModules and lets them subscribe to
 * file-thread changes. The first Instance call builds the manager, creates each configured module
 * and calls its Init with the manager and the module's own XML element. Modules can therefore
 * attach handlers to BeforeFileThreadChange before any caller gets the manager. Code that changes
 * a file thread then calls ExecuteBeforeFileThreadChangeEvents to run every attached handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Linq;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.File
{
    /// <summary>
    /// 文件事件管理器：加载 PRIBENIX.config 中 DalroNia/FileModules 注册的模块，并引发文件的事件
    /// </summary>
    public class FileEventManager
    {
        private static FileEventManager _instance = null;
        private static readonly object sync = new object();

        private readonly EventHandlerList Events = new EventHandlerList();
        private readonly Dictionary<string, IFileModule> modules = new Dictionary<string, IFileModule>();

        private static readonly object EventKey_BeforeFileThreadChange = new object();

        private FileEventManager()
        {
        }

        /// <summary>
        /// 获取实例（首次调用时加载模块）
        /// </summary>
        public static FileEventManager Instance()
        {
            if (_instance == null)
            {
                lock (sync)
                {
                    if (_instance == null)
                    {
                        // The manager is filled completely before it is published to _instance. If
                        // loading throws, _instance stays null and the next call repeats the whole
                        // load.
                        FileEventManager manager = new FileEventManager();
                        XmlNode modulesSection = PRIBENIXConfig.Instance().GetConfigSection("DalroNia/FileModules");
                        if (modulesSection != null)
                        {
                            foreach (XmlNode moduleNode in modulesSection.ChildNodes)
                            {
                                // Only add elements count; comments, text and other element names
                                // are skipped.
                                if (moduleNode.NodeType != XmlNodeType.Element || moduleNode.Name != "add")
                                    continue;

                                string attribType = moduleNode.Attributes["type"].Value;
                                Type moduleType = Type.GetType(attribType);
                                if (moduleType == null)
                                    throw new Exception(attribType + " does not exist");

                                // Passing true lets a type with a non-public parameterless
                                // constructor be created.
                                IFileModule module = Activator.CreateInstance(moduleType, true) as IFileModule;
                                if (module == null)
                                    throw new Exception(attribType + " does not implement IFileModule or is not configured correctly");

                                module.Init(manager, XElement.Parse(moduleNode.OuterXml));
                                // Modules are keyed by their name attribute. A repeated name
                                // replaces the earlier module in the dictionary, but the earlier
                                // module's Init has already run.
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
        /// 文件创建/修改/删除之前
        /// </summary>
        public event FileThreadEventHandler BeforeFileThreadChange
        {
            add { Events.AddHandler(EventKey_BeforeFileThreadChange, value); }
            remove { Events.RemoveHandler(EventKey_BeforeFileThreadChange, value); }
        }

        #endregion

        #region 执行

        /// <summary>
        /// 引发文件创建/修改/删除之前的事件
        /// </summary>
        public void ExecuteBeforeFileThreadChangeEvents(FileThread fileThread, ObjectState state)
        {
            // The combined delegate runs the handlers one by one in subscription order, and an
            // exception in one stops the rest and reaches the caller. The arguments carry the
            // change state and the file application ID.
            FileThreadEventHandler handler = Events[EventKey_BeforeFileThreadChange] as FileThreadEventHandler;
            if (handler != null)
                handler(fileThread, new GlobalEventArgs(state, ApplicationIDs.Instance().File()));
        }

        #endregion
    }
}
