using DalroNia.Configuration;

namespace DalroNia.Club
{
    /// <summary>
    /// extensions of <see cref="UserPointItemKeys"/> for Club
    /// </summary>
    public static class UserPointItemKeysExtensions
    {
        /// <summary>
        /// 群组被推荐
        /// </summary>
        public static string RecommendedClub(this UserPointItemKeys userPointItemKeys)
        {
            // The receiver is never read; every call returns the same fixed key.
            return "RecommendedClub";
        }
    }
}
