namespace DalroNia.Blog
{
    /// <summary>
    /// 按隐私状态显示日志（值与 PrivacyStatuses 对应；…Or… 取大于该值的）
    /// </summary>
    public enum PrivacyStatusesForDisplay
    {
        /// <summary>
        /// The two Or members are compared with greater-than, so 11 admits stored values above 11,
        /// such as 20 and 30.
        /// </summary>
        PrivateOrFriend = 11,
        PrivateOrPersonal = 2,
        Private = 1,
        Personal = 10,
        Friend = 20,
        Public = 30
    }
}
