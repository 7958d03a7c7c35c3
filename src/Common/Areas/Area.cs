using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 地区（用于地区联动下拉框）
    /// </summary>
    [Serializable]
    public class Area
    {
        /// <summary>
        /// 地区ID
        /// </summary>
        public int AreaID { get; set; }

        /// <summary>
        /// 上级地区ID（0为顶级）
        /// </summary>
        public int ParentID { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
    }
}
