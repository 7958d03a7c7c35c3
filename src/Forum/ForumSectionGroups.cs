/*
 * Looks up forum section groups by owner or by group ID, caches each one in a shared application
 * cache under "ForumSectionGroup:" plus its group ID, and deletes groups. The owner-based lookup
 * first maps owner to group ID through the OwnerID2GroupIDDictionary of the present area, then
 * reads the row with its own stored-procedure call. The ID-based lookup goes through
 * ForumDataProvider, and both lookups share the same cache key. DeleteGroup removes the row, then
 * the cache entry, then the present area's owner map, so later lookups reload from the database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using DalroNia.Caching;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Forum
{
    /// <summary>
    /// 论坛分区
    /// </summary>
    public static class ForumSectionGroups
    {
        /// <summary>
        /// Shared by every method here; groups are added with the SingleObject expiration type.
        /// </summary>
        private static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().ApplicationService());

        /// <summary>
        /// 获取呈现区域中某拥有者（如群组）的论坛分区，没有时返回null
        /// </summary>
        /// <param name="isCacheable">是否使用缓存</param>
        public static ForumSectionGroup GetGroup(int presentAreaID, int ownerID, bool isCacheable)
        {
            // GetGroupID returns 0 for an owner with no group, which the check below turns into
            // null.
            int groupID = OwnerID2GroupIDDictionary.Instance(presentAreaID).GetGroupID(ownerID);
            if (groupID <= 0)
                return null;

            string cacheKey = "ForumSectionGroup:" + groupID;
            // With isCacheable false the cache is neither read nor written, and the row comes
            // straight from LoadGroup.
            ForumSectionGroup group = isCacheable ? CacheManager.Get(cacheKey) as ForumSectionGroup : null;
            if (group == null)
            {
                group = LoadGroup(groupID);
                if (group != null && isCacheable)
                    CacheManager.Add(cacheKey, group, PRIBENIXCacheManager.CachingExpirationType.SingleObject);
            }
            return group;
        }

        /// <summary>
        /// 获取论坛分区，没有时返回null
        /// </summary>
        /// <param name="isRealTime">为 true 时不用缓存</param>
        public static ForumSectionGroup GetGroup(int groupID, bool isRealTime)
        {
            if (groupID <= 0)
                return null;

            string cacheKey = "ForumSectionGroup:" + groupID;
            // isRealTime only skips the cache read; a freshly loaded group is still added to the
            // cache below.
            ForumSectionGroup group = isRealTime ? null : CacheManager.Get(cacheKey) as ForumSectionGroup;
            if (group == null)
            {
                group = ForumDataProvider.Instance().GetGroup(groupID);
                if (group != null)
                    CacheManager.Add(cacheKey, group, PRIBENIXCacheManager.CachingExpirationType.SingleObject);
            }
            return group;
        }

        /// <summary>
        /// 获取频道（站点）的论坛分区
        /// </summary>
        public static IList<ForumSectionGroup> GetSiteGroups(bool isRealTime)
        {
            List<ForumSectionGroup> groups = new List<ForumSectionGroup>();
            // Each ID goes through GetGroup, so cached groups are reused; IDs whose group no
            // longer loads are skipped, and the order follows the provider's list.
            foreach (int groupID in ForumDataProvider.Instance().GetSiteGroupIDs())
            {
                ForumSectionGroup group = GetGroup(groupID, isRealTime);
                if (group != null)
                    groups.Add(group);
            }
            return groups;
        }

        /// <summary>
        /// 删除论坛分区
        /// </summary>
        public static void DeleteGroup(ForumSectionGroup group)
        {
            if (group == null)
                return;
            // The row goes first; clearing the cache and owner map afterwards makes a later owner
            // lookup reload the map, find no entry, get 0 and return null.
            ForumDataProvider.Instance().CreateUpdateDeleteGroup(group, DataProviderAction.Delete);
            CacheManager.Remove("ForumSectionGroup:" + group.GroupID);
            OwnerID2GroupIDDictionary.Instance(group.PresentAreaID).Remove(group.OwnerID);
        }

        /// <summary>
        /// Reads one group directly on the writable connection string rather than through
        /// ForumDataProvider; only the owner-based GetGroup uses it.
        /// </summary>
        private static ForumSectionGroup LoadGroup(int groupID)
        {
            using (SqlConnection connection = new SqlConnection(PRIBENIXConfig.Instance().GetConnectionString("writableConnection")))
            {
                SqlCommand command = new SqlCommand("dbo.pribenix_ForumSectionGroup_Get", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@GroupID", SqlDbType.Int).Value = groupID;

                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    // Only the first row is read; no row means no group, and null is returned.
                    if (!dr.Read())
                        return null;
                    ForumSectionGroup group = new ForumSectionGroup();
                    group.GroupID = Convert.ToInt32(dr["GroupID"]);
                    group.OwnerID = Convert.ToInt32(dr["OwnerID"]);
                    group.GroupName = Convert.ToString(dr["GroupName"]);
                    group.PresentAreaID = Convert.ToInt32(dr["PresentAreaID"]);
                    group.ThreadCount = Convert.ToInt32(dr["ThreadCount"]);
                    group.PostCount = Convert.ToInt32(dr["PostCount"]);
                    group.DisplayOrder = Convert.ToInt32(dr["DisplayOrder"]);
                    return group;
                }
            }
        }
    }
}
