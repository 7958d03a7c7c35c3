/*
 * Adds three photo point item IDs to IntegratedPointItemIDs as extension methods, for thread
 * count, comment count and hit times. Each returns a fixed integer (4001, 4002 and 4004) and
 * ignores the receiver, so it can be called even on a null reference.
 */
namespace DalroNia.Gallery
{
    public static class IntegratedPointItemIDsExtensions
    {
        /// <summary>
        /// Gets
        /// </summary>
        public static int Photo_ThreadCount(this DalroNia.Configuration.IntegratedPointItemIDs integratedPointItemIDs)
        {
            return 4001;
        }

        /// <summary>
        /// Gets
        /// </summary>
        public static int Photo_CommentCount(this DalroNia.Configuration.IntegratedPointItemIDs integratedPointItemIDs)
        {
            return 4002;
        }

        /// <summary>
        /// Gets
        /// </summary>
        public static int Photo_HitTimes(this DalroNia.Configuration.IntegratedPointItemIDs integratedPointItemIDs)
        {
            return 4004;
        }
    }
}
