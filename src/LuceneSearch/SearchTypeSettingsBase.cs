namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// 一种搜索类型（论坛、活动等）的配置：编码、索引目录、所属应用、重建索引及搜索地址
    /// </summary>
    public abstract class SearchTypeSettingsBase
    {
        /// <summary>
        /// 搜索类型的编码（索引队列中的 SearchTypeCode）
        /// </summary>
        public abstract string SearchTypeCode { get; }

        /// <summary>
        /// 索引目录（SearchConfiguration.GlobalIndexDirectory 下的子目录）
        /// </summary>
        public abstract string IndexFileDirectory { get; }

        /// <summary>
        /// 是否模拟（没有自己的索引）
        /// </summary>
        public abstract bool IsSimulated { get; }

        /// <summary>
        /// 所属应用的ID
        /// </summary>
        public abstract int ApplicationID { get; }

        /// <summary>
        /// 重建索引
        /// </summary>
        /// <param name="indexPath">索引存储目录</param>
        public abstract void InitializeIndex(string indexPath);

        /// <summary>
        /// 搜索页面的地址
        /// </summary>
        public abstract string SearchAtionUrl { get; }
    }
}
