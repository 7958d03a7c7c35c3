using System.Collections.Generic;
using DalroNia.Caching;
using DalroNia.Common;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛版块组的业务逻辑
    /// </summary>
    public static class ForumSectionGroups
    {
        /// <summary>
        /// 获取版块组
        /// </summary>
        public static ForumSectionGroup GetGroup(int groupID, bool isRealTime)
        {
            if (groupID <= 0)
                return null;
            string cacheKey = GetCacheKey_Group(groupID);
            ForumSectionGroup group = CacheRepository.Get(cacheKey, isRealTime) as ForumSectionGroup;
            if (group == null)
            {
                group = ForumDataProvider.Instance().GetGroup(groupID);
                CacheRepository.Add(cacheKey, group, CachingExpirationTypes.UntilObjectUpdate);
            }
            return group;
        }

        /// <summary>
        /// 获取呈现区域中某所有者（如圈子）的版块组
        /// </summary>
        public static ForumSectionGroup GetGroup(int presentAreaID, int ownerID, bool isRealTime)
        {
            return GetGroup(OwnerID2GroupIDDictionary.Instance(presentAreaID).GetGroupID(ownerID), isRealTime);
        }

        /// <summary>
        /// 获取频道（站点）的版块组
        /// </summary>
        public static IList<ForumSectionGroup> GetSiteGroups(bool isRealTime)
        {
            List<ForumSectionGroup> groups = new List<ForumSectionGroup>();
            foreach (int groupID in ForumDataProvider.Instance().GetSiteGroupIDs())
            {
                ForumSectionGroup group = GetGroup(groupID, isRealTime);
                if (group != null)
                    groups.Add(group);
            }
            return groups;
        }

        /// <summary>
        /// 删除版块组
        /// </summary>
        public static void DeleteGroup(ForumSectionGroup group)
        {
            if (group == null)
                return;
            ForumDataProvider.Instance().CreateUpdateDeleteGroup(group, DataProviderAction.Delete);
            CacheRepository.Remove(GetCacheKey_Group(group.GroupID));
            OwnerID2GroupIDDictionary.Instance(group.PresentAreaID).Remove(group.OwnerID);
        }

        private static string GetCacheKey_Group(int groupID)
        {
            return "ForumSectionGroup::GroupID:" + groupID;
        }
    }
}
