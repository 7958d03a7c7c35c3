/*
 * Describes a search over users' galleries. It covers whether only galleries with photos are
 * wanted, an optional active status, sorting and paging. CacheKey joins all of these into a
 * "PhotoSections::" string. Photos also removes such keys when it clears keys starting with
 * "PhotoSection".
 */
using System;

using DalroNia.Common;

namespace DalroNia.Gallery
{
    /// <summary>
    /// 用户相册查询条件
    /// </summary>
    [Serializable]
    public class PhotoSectionQuery
    {
        #region Public fields

        /// <summary>
        /// 只取有照片的相册
        /// </summary>
        public bool OnlyShowHasContent = false;

        /// <summary>
        /// 相册的启用状态, 为 null 时不限
        /// </summary>
        public Nullable<PhotoSectionActiveStatus> ActiveStatus = null;

        public SortGalleriesBy SortBy = SortGalleriesBy.CreateDate;

        public SortOrder SortOrder = SortOrder.Descending;

        public bool EnablePaging = true;

        public int PageSize = 20;

        public int MaxRecords = -1;

        #endregion

        private int pageIndex = 1;
        /// <summary>
        /// 页码, 从1开始
        /// </summary>
        public int PageIndex
        {
            get
            {
                // Reads below 1 come back as 1; the stored value is kept exactly as set.
                if (pageIndex < 1)
                    return 1;
                return pageIndex;
            }
            set { pageIndex = value; }
        }

        /// <summary>
        /// 缓存键
        /// </summary>
        public string CacheKey
        {
            get
            {
                // A null ActiveStatus formats as empty text
                // ("PhotoSections::HC:False-AS:-SB:..."), which keeps it distinct from any set
                // status.
                return string.Format("PhotoSections::HC:{0}-AS:{1}-SB:{2}-SO:{3}-EP:{4}-PI:{5}-PS:{6}-MR:{7}",
                    OnlyShowHasContent, ActiveStatus, (int)SortBy, (int)SortOrder, EnablePaging, PageIndex, PageSize, MaxRecords);
            }
        }
    }
}
