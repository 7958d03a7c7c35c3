using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 动态项（如“更新资料”），由数据库中的动态项表定义
    /// </summary>
    [Serializable]
    public class ActivityItem
    {
        /// <summary>
        /// 动态项ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 动态项标识（ActivityItemKeys）
        /// </summary>
        public string ItemKey { get; set; }

        /// <summary>
        /// 所属应用
        /// </summary>
        public int ApplicationID { get; set; }
    }
}
