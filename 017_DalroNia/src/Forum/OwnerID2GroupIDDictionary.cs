using System.Collections.Generic;
using DalroNia.Utils;

namespace DalroNia.Forum
{
    /// <summary>
    /// 呈现区域中所有者ID到版块组ID的对照表
    /// </summary>
    public class OwnerID2GroupIDDictionary
    {
        private static readonly SynchronizedDictionary<int, OwnerID2GroupIDDictionary> instances = new SynchronizedDictionary<int, OwnerID2GroupIDDictionary>();

        private readonly int presentAreaID;
        private readonly SynchronizedDictionary<int, int> groupIDs = new SynchronizedDictionary<int, int>();

        private OwnerID2GroupIDDictionary(int presentAreaID)
        {
            this.presentAreaID = presentAreaID;
        }

        /// <summary>
        /// 获取呈现区域的对照表
        /// </summary>
        public static OwnerID2GroupIDDictionary Instance(int presentAreaID)
        {
            OwnerID2GroupIDDictionary dictionary;
            if (!instances.TryGetValue(presentAreaID, out dictionary))
            {
                dictionary = new OwnerID2GroupIDDictionary(presentAreaID);
                instances[presentAreaID] = dictionary;
            }
            return dictionary;
        }

        /// <summary>
        /// 获取所有者的版块组ID，没有时返回0
        /// </summary>
        public int GetGroupID(int ownerID)
        {
            int groupID;
            if (groupIDs.TryGetValue(ownerID, out groupID))
                return groupID;

            groupID = ForumDataProvider.Instance().GetGroupIDByOwnerID(ownerID);
            if (groupID > 0)
            {
                ForumSectionGroup group = ForumDataProvider.Instance().GetGroup(groupID);
                if (group == null || group.PresentAreaID != presentAreaID)
                    return 0;
                groupIDs[ownerID] = groupID;
            }
            return groupID;
        }

        internal void Remove(int ownerID)
        {
            groupIDs.Remove(ownerID);
        }
    }
}
