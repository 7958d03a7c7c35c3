/*
 * Installs the forum application for each newly created user when forum auto-creation is enabled
 * in the configuration. It does this by hooking the user change event when the module is
 * initialised.
 */
using System.Web;
using DalroNia.Common;
using System.Xml;
using DalroNia.Configuration;

namespace DalroNia.Forum.Modules
{
    public class AutoInstallForumApplication : IGlobalModule
    {
        public void Init(GlobalEventManager pa, XmlNode node)
        {
            pa.AfterUserChange += new UserEventHandler(pa_PostUserUpdate);
        }

        void pa_PostUserUpdate(User user, GlobalEventArgs e)
        {
            if (user != null && e.State == ObjectState.New)
            {
                if (ForumConfiguration.Instance().EnableAutoCreate)
                {
                    // General users get the forum in the user area; every other user type gets it
                    // in the company user area.
                    Applications.InstallApplication(user.UserType == UserTypes.General ? PresentAreaIDs.Instance().UserDomain() : PresentAreaIDs.Instance().CompanyUserDomain(), user.UserID, ApplicationIDs.Instance().Forum());
                }
            }
        }
    }
}
