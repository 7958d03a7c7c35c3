/*
 * Declares the attachment storage operations that a concrete data provider must implement:
 * creating, fetching and deleting records by attachment ID, by associated content ID or by owner.
 */
using System.Collections.Generic;

namespace DalroNia.Application
{
    /// <summary>
    /// 附件数据提供者
    /// </summary>
    public abstract class AttachmentDataProvider
    {
        public abstract void CreateAttachment(Attachment attachment);

        public abstract void DeleteAttachment(int attachmentID);

        public abstract void DeleteAttachmentsByAssociateID(int associateID);

        /// <summary>
        /// 删除某用户的全部附件，返回这些附件所属的内容ID
        /// </summary>
        public abstract List<int> DeleteAttachmentsByOwnerID(int ownerID);

        public abstract Attachment GetAttachment(int attachmentID);

        public abstract List<Attachment> GetAttachmentsByAssociateID(int associateID);
    }
}
