namespace DalroNia.News
{
    /// <summary>
    /// 指定新闻列表进行自然搜索时的排序选项
    /// </summary>
    public enum FullTextQueryNewsSortBy
    {
        /// <summary>
        /// 按匹配度排序
        /// </summary>
        Relevance = 0,
        
        /// <summary>
        /// 按最近更新日期排序
        /// </summary>
        LastUpdatedDate = 1,
        /// <summary>
        /// Same value as LastUpdatedDate, so both names select the same ordering.
        /// </summary>
        ThreadLatest = 1,
    }
}
