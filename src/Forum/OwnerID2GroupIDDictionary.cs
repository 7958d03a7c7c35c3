/*
 * Keeps, for each present area, an in-memory map from owner ID to forum section group ID, loaded
 * by one stored-procedure call. Instance hands out one shared object per present area, created
 * under a lock on first request. GetGroupID answers from the current map and reloads the whole map
 * when the owner is not in it. Remove discards the map, so the next lookup reloads it.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using DalroNia.Configuration;

namespace DalroNia.Forum
{
    /// <summary>
    /// 一个呈现区域中拥有者ID到论坛分区ID的对照（首次使用时读取，遇到没有的拥有者时重新读取）
    /// </summary>
    public class OwnerID2GroupIDDictionary
    {
        /// <summary>
        /// Holds one instance per present area ID; entries are only ever added, and only under the
        /// sync lock.
        /// </summary>
        private static readonly Dictionary<int, OwnerID2GroupIDDictionary> instances = new Dictionary<int, OwnerID2GroupIDDictionary>();
        private static readonly object sync = new object();

        private readonly int presentAreaID;
        private Dictionary<int, int> groupIDs;

        private OwnerID2GroupIDDictionary(int presentAreaID)
        {
            this.presentAreaID = presentAreaID;
        }

        /// <summary>
        /// 获取呈现区域的对照
        /// </summary>
        public static OwnerID2GroupIDDictionary Instance(int presentAreaID)
        {
            lock (sync)
            {
                OwnerID2GroupIDDictionary dictionary;
                if (!instances.TryGetValue(presentAreaID, out dictionary))
                {
                    dictionary = new OwnerID2GroupIDDictionary(presentAreaID);
                    instances[presentAreaID] = dictionary;
                }
                return dictionary;
            }
        }

        /// <summary>
        /// 获取拥有者的论坛分区ID，没有分区时返回0
        /// </summary>
        public int GetGroupID(int ownerID)
        {
            int groupID;
            // The field is copied to a local so that a concurrent Remove setting it to null cannot
            // break the check and lookup that follow.
            Dictionary<int, int> current = groupIDs;
            if (current != null && current.TryGetValue(ownerID, out groupID))
                return groupID;

            // A miss reloads every owner of the area and replaces the map; an owner with no group
            // stays absent, so each lookup for it queries the database again and returns 0.
            current = Load();
            groupIDs = current;
            return current.TryGetValue(ownerID, out groupID) ? groupID : 0;
        }

        /// <summary>
        /// 拥有者的分区已删除：下次重新读取
        /// </summary>
        internal void Remove(int ownerID)
        {
            // Drops the whole map, whichever owner is given.
            groupIDs = null;
        }

        private Dictionary<int, int> Load()
        {
            Dictionary<int, int> result = new Dictionary<int, int>();
            using (SqlConnection connection = new SqlConnection(PRIBENIXConfig.Instance().GetConnectionString("writableConnection")))
            {
                SqlCommand command = new SqlCommand("dbo.pribenix_ForumSectionGroups_GetOwnerIDs", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@PresentAreaID", SqlDbType.Int).Value = presentAreaID;

                connection.Open();
                using (SqlDataReader dr = command.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    while (dr.Read())
                        result[(int)dr["OwnerID"]] = (int)dr["GroupID"];
                }
            }
            return result;
        }
    }
}
