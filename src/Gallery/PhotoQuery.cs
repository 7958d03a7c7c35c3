/*
 * Describes a photo search for Photos.GetPhotos and Photos.GetPageIndex. It covers owner,
 * visibility, tag, album, site category, auditing state, an owner list, keywords, sorting and
 * paging, as public fields or simple properties with defaults. The auditing filter is read from
 * the site settings each time a query object is constructed. CacheKey folds every one of these
 * values into one string beginning with "Photos::". Photos uses that string as the result cache
 * key and removes such entries by that prefix.
 */
using System;

using DalroNia.Common;
using DalroNia.Utils;

namespace DalroNia.Gallery
{
    /// <summary>
    /// 照片查询条件
    /// </summary>
    [Serializable]
    public class PhotoQuery
    {
        #region Public fields

        /// <summary>
        /// 相册主人, 小于等于0时不限
        /// </summary>
        public int OwnerUserID = -1;

        /// <summary>
        /// 只取公开的照片
        /// </summary>
        public bool OnlyPublic = true;

        /// <summary>
        /// 用户标签名
        /// </summary>
        public string TagName = string.Empty;

        /// <summary>
        /// 相簿(用户分类)
        /// </summary>
        public int UserCategoryID = -1;

        /// <summary>
        /// 站点分类
        /// </summary>
        public int SiteCategoryID = -1;

        /// <summary>
        /// 是否包含站点分类的子分类
        /// </summary>
        public bool IncludeSiteCategoryDescendant = true;

        /// <summary>
        /// 审核状态
        /// </summary>
        public Nullable<AuditingStatusesForDisplay> AuditingStatusForDisplay = new Nullable<AuditingStatusesForDisplay>(SiteSettingsManager.GetSiteSettings().AuditingStatusesForPublicDisplay);

        /// <summary>
        /// 相册主人的用户ID列表(以逗号分隔)
        /// </summary>
        public string FilterKey = null;

        /// <summary>
        /// 是否同时取出照片的标签
        /// </summary>
        public bool IncludeTags = false;

        public PhotoSortBy SortBy = PhotoSortBy.MostRecent;

        public SortOrder SortOrder = SortOrder.Descending;

        public bool EnablePaging = true;

        /// <summary>
        /// Also serves as the divisor in Photos.GetPageIndex, where a value of 0 or less is treated
        /// as 1.
        /// </summary>
        public int PageSize = 20;

        public int MaxRecords = -1;

        #endregion

        #region Get/Set Properties

        private string subjectKeywords = string.Empty;
        /// <summary>
        /// 标题关键字
        /// </summary>
        public string SubjectKeywords
        {
            // Each read returns the keywords passed through StringUtils.StripSQLInjection, while
            // the raw value stays stored; CacheKey therefore sees the stripped form.
            get { return StringUtils.StripSQLInjection(subjectKeywords); }
            set { subjectKeywords = value; }
        }

        private int pageIndex = 1;
        /// <summary>
        /// 页码, 从1开始
        /// </summary>
        public int PageIndex
        {
            get
            {
                // Values below 1 read as 1 (0 or -3 both give 1), while the setter stores them
                // unchanged, so CacheKey and the provider never see a page below 1.
                if (pageIndex < 1)
                    return 1;
                return pageIndex;
            }
            set { pageIndex = value; }
        }

        #endregion

        /// <summary>
        /// 缓存键, 以相册主人开头, 便于按主人清除
        /// </summary>
        public string CacheKey
        {
            get
            {
                // SortBy and SortOrder are written as numbers, booleans as True/False, and a null
                // FilterKey or AuditingStatusForDisplay as empty text. Every field takes part, so
                // queries differing in any single value get separate entries. A default query
                // starts like "Photos::OwnerUserID:-1-OP:True-Tag:-UC:-1-".
                return string.Format("Photos::OwnerUserID:{0}-OP:{1}-Tag:{2}-UC:{3}-SC:{4}-SCD:{5}-AS:{6}-FK:{7}-SK:{8}-IT:{9}-SB:{10}-SO:{11}-EP:{12}-PI:{13}-PS:{14}-MR:{15}",
                    OwnerUserID, OnlyPublic, TagName, UserCategoryID, SiteCategoryID, IncludeSiteCategoryDescendant, AuditingStatusForDisplay,
                    FilterKey, SubjectKeywords, IncludeTags, (int)SortBy, (int)SortOrder, EnablePaging, PageIndex, PageSize, MaxRecords);
            }
        }
    }
}
