using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 用户的一条积分记录
    /// </summary>
    [Serializable]
    public class UserPointRecord
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// 积分项名称
        /// </summary>
        public string PointItemName { get; set; }

        /// <summary>
        /// 积分类别
        /// </summary>
        public UserPointCategory PointCategory { get; set; }

        /// <summary>
        /// 积分（负数为扣除）
        /// </summary>
        public int Points { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Description { get; set; }
    }
}
