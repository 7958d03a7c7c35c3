/*
 * HTTP handler that redirects to one section of a user's personal space. It reads UserID and
 * MenuType from the query string, looks up the user and maps the menu type to a SiteUrls address.
 * Nothing is written when the ID is missing or not positive, when the user is unknown or
 * anonymous, or when the menu type is not positive.
 */
using System.Web;

using DalroNia.Configuration;
using DalroNia.Web;

namespace DalroNia.Common.Handlers
{
    public class UserDomainChannelRedirectHandler : IHttpHandler
    {
        #region IHttpHandler ≥…‘±

        public void ProcessRequest(HttpContext context)
        {

            int userID = 0;
            // TryParse leaves 0 on text that is not a number, so UserID=abc is treated like a
            // missing ID.
            if(!string.IsNullOrEmpty(context.Request.QueryString["UserID"]))
                int.TryParse(context.Request.QueryString["UserID"], out userID);

            if (userID > 0)
            {
                User currUser = Users.GetUser(userID);

                int moduleType=0;
                if (!string.IsNullOrEmpty(context.Request.QueryString["MenuType"]))
                    int.TryParse(context.Request.QueryString["MenuType"], out moduleType);

                if (currUser != null && !currUser.IsAnonymous && moduleType>0)
                {
                    // Any positive integer is cast here, even one with no matching enum member;
                    // such values fall through to default.
                    UserDomainMenuType type=(UserDomainMenuType)moduleType;

                    switch (type)
                    {
                        case UserDomainMenuType.Home:
                            // Passing true ends the response right after the redirect, so the
                            // following break is not reached.
                            context.Response.Redirect(SiteUrls.Instance().UserDomainHome(currUser), true);
                            break;
                        case UserDomainMenuType.Message:
                            context.Response.Redirect(SiteUrls.Instance().UserMessageHome(currUser), true);
                            break;
                        case UserDomainMenuType.Settings:
                            context.Response.Redirect(SiteUrls.Instance().UserProfile(currUser), true);
                            break;
                        // From Friend onward, the URL is built from the user name, while the first
                        // three cases take the User object.
                        case UserDomainMenuType.Friend:
                            context.Response.Redirect(SiteUrls.Instance().UserFriendHome(currUser.UserName), true);
                            break;
                        case UserDomainMenuType.Blog:
                            context.Response.Redirect(SiteUrls.Instance().UserBlogHome(currUser.UserName), true);
                            break;
                        case UserDomainMenuType.Gallery:
                            context.Response.Redirect(SiteUrls.Instance().UserPhotoHome(currUser.UserName), true);
                            break;
                        case UserDomainMenuType.Bookmark:
                            context.Response.Redirect(SiteUrls.Instance().UserBookmarkHome(currUser.UserName), true);
                            break;
                        case UserDomainMenuType.FileGallery:
                            context.Response.Redirect(SiteUrls.Instance().UserFileHome(currUser.UserName), true);
                            break;
                        // Reward, Job and default produce no redirect and leave an empty response.
                        case UserDomainMenuType.Reward:
                            break;
                        case UserDomainMenuType.Job:
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        public bool IsReusable
        {
            // False makes ASP.NET create a new instance for each request.
            get { return false; }
        }

        #endregion
    }
}
