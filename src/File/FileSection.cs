using System;

namespace DalroNia.File
{
    /// <summary>
    /// 用户的文件空间
    /// </summary>
    [Serializable]
    public class FileSection
    {
        #region 属性

        /// <summary>
        /// 拥有者UserID
        /// </summary>
        public int OwnerUserID { get; set; }

        /// <summary>
        /// 文件空间名称
        /// </summary>
        public string SectionName { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// 是否允许搜索
        /// </summary>
        public bool EnableSearch { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime DateCreated { get; set; }

        #endregion
    }
}
