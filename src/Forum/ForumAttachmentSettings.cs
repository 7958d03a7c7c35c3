using System;
using System.Xml.Serialization;
using DalroNia.Common;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛附件设置（PRIBENIX.config 中论坛配置的 attachmentSettings 元素）
    /// </summary>
    [Serializable]
    [XmlRoot("attachmentSettings")]
    public class ForumAttachmentSettings : AttachmentSettings
    {
    }
}
