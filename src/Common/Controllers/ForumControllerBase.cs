/*
 * Base class for forum controllers: the constructor selects the forum theme category, and
 * CurrentUser loads the user from Globals on first use and caches it for the controller instance.
 * A null result is not cached, so it is fetched again on the next access.
 */
using System.Web;
using System.Web.Mvc;

using DalroNia.Configuration;
using DalroNia.Web;

namespace DalroNia.Common.Controllers
{
    public class ForumControllerBase : PRIBENIXControllerBase
    {
        User currentUser = null;

        public ForumControllerBase() 
        {
            ThemeCategory = global::DalroNia.Web.ThemeCategories.Forum;
        }

        protected User CurrentUser
        {
            get
            {
                if(currentUser == null)
                    currentUser = Globals.GetCurrentUser();

                return currentUser;
            }
        }
    }
}
