/*
 * Takes the queued forum-attachment count increases from the base Counter and, when any exist,
 * saves them in one batch through the attachment data provider.
 */
using System.Collections.Generic;
using DalroNia.Common;
using System.Data.SqlClient;

namespace DalroNia.Forum
{
    public class ForumAttachmentCounter : Counter
    {
        public override int ExecQueue()
        {
            Dictionary<int, int> dic = base.DequeueIncreaseCounts(IncreasableCountTypes.ForumAttachment);
            if (dic != null && dic.Count > 0)
                ForumAttachmentDataProvider.Instance().SaveAttachmentCounterQueue(dic);

            return dic == null ? 0 : dic.Count;

        }
    }
}
