/*
 * Carries a status type and a message from a controller to a view. The values are set only by the
 * constructor, and [Serializable] lets the object be stored wherever TempData is persisted.
 */
using System;

namespace DalroNia.Web
{
    /// <summary>
    /// 操作状态提示（控制器放入 TempData["StatusMessageData"]，由视图显示）
    /// </summary>
    [Serializable]
    public class StatusMessageData
    {
        public StatusMessageData(StatusMessageType messageType, string messageContent)
        {
            MessageType = messageType;
            MessageContent = messageContent;
        }

        /// <summary>
        /// 提示类型
        /// </summary>
        public StatusMessageType MessageType { get; private set; }

        /// <summary>
        /// 提示内容
        /// </summary>
        public string MessageContent { get; private set; }
    }
}
