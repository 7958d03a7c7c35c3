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
}
