/*
 * Event data holding the object state and the ID of the raising application; the shorter
 * constructors default to ObjectState.None and application ID 0.
 */
using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 全局事件参数
    /// </summary>
    public class GlobalEventArgs : EventArgs
    {
        public GlobalEventArgs()
            : this(ObjectState.None, 0)
        {
        }

        public GlobalEventArgs(ObjectState state)
            : this(state, 0)
        {
        }

        /// <summary>
        /// Every constructor chains here, so this is the one place both properties are set.
        /// </summary>
        public GlobalEventArgs(ObjectState state, int applicationID)
        {
            State = state;
            ApplicationID = applicationID;
        }

        /// <summary>
        /// 对象状态（创建、更新、删除）
        /// </summary>
        public ObjectState State { get; set; }

        /// <summary>
        /// 引发事件的应用程序ID
        /// </summary>
        public int ApplicationID { get; set; }
    }
}
