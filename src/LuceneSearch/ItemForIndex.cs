using DalroNia.Common;

namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// 等待建立索引的条目（索引队列中的一项）
    /// </summary>
    public class ItemForIndex
    {
        /// <summary>
        /// 条目（主题、书签、照片等）的ID
        /// </summary>
        public int ItemID { get; set; }

        /// <summary>
        /// 搜索类型的编码：搜索类型设置（SearchTypeSettingsBase）的 CODE，
        /// 或以 FullTextSearchTypes 的值表示的编码
        /// </summary>
        public string SearchTypeCode { get; set; }

        /// <summary>
        /// 搜索类型（与 SearchTypeCode 为同一值：FullTextSearchTypes 的数值）
        /// </summary>
        public FullTextSearchTypes SearchType
        {
            get
            {
                // A code that is not a whole number gives 0, which is not a defined member. A
                // settings CODE such as "021101" parses to 21101.
                int type;
                int.TryParse(SearchTypeCode, out type);
                return (FullTextSearchTypes)type;
            }
            set { SearchTypeCode = ((int)value).ToString(); }
        }

        /// <summary>
        /// 对索引的操作：创建、更新或删除
        /// </summary>
        public ObjectState DataAction { get; set; }
    }
}
