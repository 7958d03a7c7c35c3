/*
 * Describes a request for news sections by parent, type, active status, nesting and ordering, and
 * derives the cache key from those same settings so matching queries share cached data.
 */
using DalroNia.Common;
using System.Web;

namespace DalroNia.News
{
    /// <summary>
    /// 用于检索新闻类别的数据查询对象，包含用于新闻类别数据查询的必要数据字段
    /// </summary>
    public class NewsSectionQuery
    {
        public int ParentID = -1;
        public NewsSectionTypes? SectionType = null;
        public ActiveStatuses? ActiveStatus = ActiveStatuses.Active;
        public bool OnlyTopLevel = true;
        public NewsSectionsOrganizeOptions OrganizeOption = NewsSectionsOrganizeOptions.None;
        public NewsSectionsSortBy SortBy = NewsSectionsSortBy.DisplayOrder;
        public SortOrder SortOrder = SortOrder.Ascending;

        /// <summary>
        /// 获取用于缓存新闻类别数据的缓存键
        /// </summary>
        public string CacheKey
        {
            get
            {
                // The enums are written as integers, while the nullable SectionType and
                // ActiveStatus use ToString, which gives an empty string when they are null, e.g.
                // SectionType:- when no type filter is set.
                return string.Format("NewsSections::ParentID:{0}-SectionType:{1}-ActiveStatus:{2}-OnlyTopLevel:{3}-OrganizeOption:{4}-SB:{5}-SortOrder:{6}"
                    , this.ParentID
                    , this.SectionType.ToString()
                    , this.ActiveStatus.ToString()
                    , this.OnlyTopLevel
                    , (int)this.OrganizeOption
                    , (int)this.SortBy
                    , (int)this.SortOrder
                    );
            }
        }
    }
}
