/*
 * Links the microblog to the application lifecycle. Installing does nothing, uninstalling passes
 * the owner to MicroBlogThreads.DeleteUser, and the item count is the owner's ThreadCount from
 * user data.
 */
using DalroNia.Common;

namespace DalroNia.MicroBlog
{
    public class MicroBlogApplication : Application
    {
        public override void InstallApplication(int presentAreaID, int ownerID)
        {

        }

        public override void UnInstallApplication(int presentAreaID, int ownerID)
        {
            MicroBlogThreads.DeleteUser(ownerID);
        }

        public override int GetItemCountValue(int presentAreaID, int ownerID)
        {
            int itemCount = 0;

            // Only the user, company user and microblog domains report a count. Any other area, or
            // missing user data, yields 0.
            if (presentAreaID == PresentAreaIDs.Instance().UserDomain() || presentAreaID == PresentAreaIDs.Instance().CompanyUserDomain() || presentAreaID == PresentAreaIDs.Instance().MicroBlogDomain())
            {
                MicroBlogUserData userData = MicroBlogUserDatas.GetUserData(ownerID, true);
                if (userData != null) itemCount = userData.ThreadCount;
            }

            return itemCount;
        }
    }
}
