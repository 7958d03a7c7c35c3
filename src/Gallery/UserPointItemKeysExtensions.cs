/*
 * Adds gallery point keys to UserPointItemKeys as extension methods. There is one each for
 * creating and deleting threads and comments, rating, recommending, and marking threads essential
 * or sticky. Every method returns a constant string equal to its own name and ignores the
 * receiver, so it can be called even on a null UserPointItemKeys reference.
 */
namespace DalroNia.Gallery
{
    public static class UserPointItemKeysExtensions
    {
        public static string CreateGalleryThread(this DalroNia.Configuration.UserPointItemKeys userPointItemKeys)
        {
            return "CreateGalleryThread";
        }

        public static string DeleteGalleryThread(this DalroNia.Configuration.UserPointItemKeys userPointItemKeys)
        {
            return "DeleteGalleryThread";
        }

        public static string CreateGalleryComment(this DalroNia.Configuration.UserPointItemKeys userPointItemKeys)
        {
            return "CreateGalleryComment";
        }

        public static string DeleteGalleryComment(this DalroNia.Configuration.UserPointItemKeys userPointItemKeys)
        {
            return "DeleteGalleryComment";
        }

        public static string RateGalleryThread(this DalroNia.Configuration.UserPointItemKeys userPointItemKeys)
        {
            return "RateGalleryThread";
        }

        public static string RecommendedGalleryThread(this DalroNia.Configuration.UserPointItemKeys userPointItemKeys)
        {
            return "RecommendedGalleryThread";
        }

        public static string SetEssentialGalleryThread(this DalroNia.Configuration.UserPointItemKeys userPointItemKeys)
        {
            return "SetEssentialGalleryThread";
        }

        public static string SetStickyGalleryThread(this DalroNia.Configuration.UserPointItemKeys userPointItemKeys)
        {
            return "SetStickyGalleryThread";
        }
    }
}
