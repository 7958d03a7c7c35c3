namespace DalroNia.Club
{
    /// <summary>
    /// 推荐到群组的内容的状态（数据库中保存为整数）
    /// </summary>
    public enum ClubApplicationCommendStatuses
    {
    }
}
