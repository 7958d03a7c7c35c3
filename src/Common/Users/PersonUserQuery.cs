using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 个人用户查询
    /// </summary>
    [Serializable]
    public class PersonUserQuery
    {
        /// <summary>
        /// 是否分页
        /// </summary>
        public bool EnablePaging { get; set; }

        /// <summary>
        /// 每页条数
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 页码（从1开始）
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 所在角色（0为不限）
        /// </summary>
        public int RoleID { get; set; }

        /// <summary>
        /// 等级（0为不限）
        /// </summary>
        public int Rank { get; set; }
    }
}
