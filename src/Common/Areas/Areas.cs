/*
 * Presents areas as a tree built from ParentID links over one list, which is loaded from
 * ServiceDataProvider on first use and kept for the life of the process; top-level areas are those
 * with ParentID 0.
 */
using System.Collections.Generic;

namespace DalroNia.Common
{
    /// <summary>
    /// 地区
    /// </summary>
    public static class Areas
    {
        private static List<Area> allAreas = null;

        private static List<Area> GetAllAreas()
        {
            if (allAreas == null)
                allAreas = ServiceDataProvider.Instance().GetAreas();
            return allAreas;
        }

        /// <summary>
        /// 获取地区，不存在时返回null
        /// </summary>
        public static Area GetArea(int areaID)
        {
            // Linear search; a missing ID returns null.
            return GetAllAreas().Find(delegate(Area area) { return area.AreaID == areaID; });
        }

        /// <summary>
        /// 顶级地区
        /// </summary>
        public static List<Area> GetRootAreas()
        {
            return GetChildAreas(0);
        }

        /// <summary>
        /// 直接下级地区
        /// </summary>
        public static List<Area> GetChildAreas(int parentAreaID)
        {
            return GetAllAreas().FindAll(delegate(Area area) { return area.ParentID == parentAreaID; });
        }

        /// <summary>
        /// 所有下级地区（逐级）
        /// </summary>
        public static List<Area> GetAllChildAreas(int parentAreaID)
        {
            // Depth-first: each child is followed at once by all its descendants. Example: with
            // children 1 and 2 under the parent and 3 under 1, the result is 1, 3, 2. ParentID
            // links must not form a cycle, or the recursion never ends.
            List<Area> result = new List<Area>();
            foreach (Area child in GetChildAreas(parentAreaID))
            {
                result.Add(child);
                result.AddRange(GetAllChildAreas(child.AreaID));
            }
            return result;
        }
    }
}
