/*
 * Holds one node of a category tree, with its children in Childs and two item counts: its own and
 * a cumulative one. Setting ItemCount also resets CumulateItemCount, so a subtree total has to be
 * added after ItemCount is set. Names can vary by language through extended attributes.
 */
using System;
using System.Collections.Generic;

using DalroNia.Common;

namespace DalroNia.Application
{
    /// <summary>
    /// 站点分类（各应用共用的分类树的一个结点）
    /// </summary>
    [Serializable]
    public class SiteCategory : ExtendedAttributes
    {
        #region 属性

        /// <summary>
        /// 分类ID
        /// </summary>
        public int CategoryID { get; set; }

        /// <summary>
        /// 父分类ID（顶级分类为0）
        /// </summary>
        public int ParentID { get; set; }

        private int applicationID;
        /// <summary>
        /// 所属应用ID（子类可固定为自己的应用）
        /// </summary>
        public virtual int ApplicationID
        {
            get { return applicationID; }
            set { applicationID = value; }
        }

        /// <summary>
        /// 分类名称
        /// </summary>
        public string CategoryName { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 排列顺序
        /// </summary>
        public int DisplayOrder { get; set; }

        /// <summary>
        /// 深度（顶级分类为0）
        /// </summary>
        public int Depth { get; set; }

        /// <summary>
        /// 子分类数
        /// </summary>
        public int ChildCount { get; set; }

        private int itemCount;
        /// <summary>
        /// 本分类的内容数（同时作为累计内容数的起点）
        /// </summary>
        public int ItemCount
        {
            get { return itemCount; }
            set
            {
                itemCount = value;
                // For example, setting ItemCount to 3 makes CumulateItemCount 3; if 2 and 5 are
                // then added for the children it becomes 10, but setting ItemCount again drops it
                // back to the new value.
                cumulateItemCount = value;
            }
        }

        private int cumulateItemCount;
        /// <summary>
        /// 本分类及所有子分类的内容数
        /// </summary>
        public int CumulateItemCount
        {
            get { return cumulateItemCount; }
            set { cumulateItemCount = value; }
        }

        /// <summary>
        /// The list is created with the object and has no setter, so Childs is never null and
        /// children are added to it in place.
        /// </summary>
        private List<SiteCategory> childs = new List<SiteCategory>();
        /// <summary>
        /// 子分类
        /// </summary>
        public List<SiteCategory> Childs
        {
            get { return childs; }
        }

        #endregion

        /// <summary>
        /// 获取指定语言的分类名称（扩展属性 CategoryName-语言），没有则为分类名称
        /// </summary>
        public string GetMultilingualCategoryName(string language)
        {
            // For language en-US the key is CategoryName-en-US; a missing or empty value falls
            // back to CategoryName.
            string name = GetExtendedAttribute("CategoryName-" + language);
            return string.IsNullOrEmpty(name) ? CategoryName : name;
        }
    }
}
