/*
 * Static facade that raises the commend events: each method fetches the ClubEventManager
 * singleton, which loads the configured modules on first use, and passes its arguments unchanged
 * to the matching internal Execute method.
 */
using DalroNia.Common;

namespace DalroNia.Club
{
    /// <summary>
    /// 群组业务逻辑层的事件（经 ClubEventManager 引发）
    /// </summary>
    public static class ClubEvents
    {
        /// <summary>
        /// 内容推荐到群组之前
        /// </summary>
        public static void BeforeApplicationCommend(ClubApplicationCommend commend, GlobalEventArgs e)
        {
            ClubEventManager.Instance().ExecuteBeforeApplicationCommend(commend, e);
        }

        /// <summary>
        /// 内容推荐到群组之后
        /// </summary>
        public static void AfterApplicationCommend(ClubApplicationCommend commend, GlobalEventArgs e)
        {
            ClubEventManager.Instance().ExecuteAfterApplicationCommend(commend, e);
        }

        /// <summary>
        /// 推荐到群组的内容设置精华或置顶
        /// </summary>
        public static void SetClubApplicationCommendSpecial(ClubApplicationCommend commend, ClubApplicationCommendSpecialEventArgs e)
        {
            // Handlers read IsDealEssential and IsDealSticky from the args to tell which flag is
            // being changed.
            ClubEventManager.Instance().ExecuteSetClubApplicationCommendSpecial(commend, e);
        }
    }
}
