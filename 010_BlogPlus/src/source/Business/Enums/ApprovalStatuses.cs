namespace DalroNia.Blog
{
    /// <summary>
    /// 评论批准状态
    /// </summary>
    public enum ApprovalStatuses
    {
        NotApproved = 0,
        Approved = 1
    }
}
