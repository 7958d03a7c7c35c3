/*
 * Installs the Event application for each newly created user when automatic creation is enabled.
 * Regular users get it in the user domain, and other user types get it in the company user domain.
 */
using System.Xml;
using DalroNia.Common;
using DalroNia.Configuration;


namespace DalroNia.Event.Modules
{
    public class AutoInstallEventApplication : IGlobalModule
    {
        public void Init(GlobalEventManager pa, XmlNode node)
        {
            // The handler runs after a user change, and it checks the change state itself.
            pa.AfterUserChange += new UserEventHandler(pa_PostUserUpdate);
        }

        void pa_PostUserUpdate(User user, GlobalEventArgs e)
        {
            if (user != null && e.State == ObjectState.Create)
            {
                if (EventConfiguration.Instance().EnableAutoCreate)
                {
                    Applications.InstallApplication(user.UserType == UserTypes.User ? PresentAreaIDs.Instance().UserDomain() : PresentAreaIDs.Instance().CompanyUserDomain(), user.UserID, ApplicationIDs.Instance().Event());
                }
            }
        }
    }

}
