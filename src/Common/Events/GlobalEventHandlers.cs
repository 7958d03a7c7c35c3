namespace DalroNia.Common
{
    /// <summary>
    /// 平台异常事件
    /// </summary>
    public delegate void PRIBENIXExceptionHandler(PRIBENIXException exception, GlobalEventArgs e);

    /// <summary>
    /// 用户事件
    /// </summary>
    public delegate void UserEventHandler(User user, GlobalEventArgs e);

    /// <summary>
    /// 删除用户事件
    /// </summary>
    /// <param name="reassignUserName">接管被删除用户内容的用户名（不接管时为空）</param>
    public delegate void UserDeleteEventHandler(User user, string reassignUserName);

    /// <summary>
    /// 用户等级变化事件
    /// </summary>
    /// <param name="oldRank">变化前的等级</param>
    public delegate void UserRankChangedHandler(User user, int oldRank);
}
