/*
 * Decides whether one user's privacy item may be shown to a viewer, by comparing the owner's
 * stored level for that item with who the viewer is.
 */
using System.Collections.Generic;

namespace DalroNia.Common
{
    /// <summary>
    /// 用户隐私：用户对每个隐私项（PrivacyItemKeys）设置的公开程度
    /// </summary>
    public static class Privacys
    {
        /// <summary>
        /// 公开程度：所有人可见（未设置的隐私项即为此）
        /// </summary>
        public const int Public = 0;

        /// <summary>
        /// 公开程度：登录用户可见
        /// </summary>
        public const int RegisteredUsers = 1;

        /// <summary>
        /// 公开程度：仅自己可见
        /// </summary>
        public const int OnlySelf = 2;

        /// <summary>
        /// 用户的隐私项是否对访问者公开：用户自己和管理员总能看到
        /// </summary>
        /// <param name="ownerUserID">隐私的主人</param>
        /// <param name="viewer">访问者（匿名时为null）</param>
        /// <param name="itemKey">隐私项</param>
        public static bool Validate(int ownerUserID, User viewer, string itemKey)
        {
            // The owner and administrators are answered before any provider call.
            if (viewer != null && (viewer.UserID == ownerUserID || viewer.IsAdministrator))
                return true;

            Dictionary<string, int> settings = PrivacyDataProvider.Instance().GetUserPrivacySettings(ownerUserID);
            int level;
            // A missing key counts as Public.
            if (!settings.TryGetValue(itemKey, out level) || level == Public)
                return true;
            if (level == RegisteredUsers)
                return viewer != null && !viewer.IsAnonymous;
            // OnlySelf and any other stored value deny access; for example, level 2 with a
            // logged-in stranger returns false.
            return false;
        }
    }
}
