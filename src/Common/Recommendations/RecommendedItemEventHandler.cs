namespace DalroNia.Common
{
    /// <summary>
    /// 推荐内容改变的事件处理委托
    /// </summary>
    public delegate void RecommendedItemEventHandler(RecommendedItem recommendedItem, GlobalEventArgs e);
}
