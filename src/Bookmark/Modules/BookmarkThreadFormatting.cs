/*
 * Handler that rewrites a user bookmark just before it is created or updated: on create it may
 * store the client IP, then it HTML-encodes the title, scrubs the body's HTML and, when the site
 * and config flags allow, censors both fields and transforms emoticons in the body.
 */
using DalroNia.Utils;
using System.Xml;

namespace DalroNia.Bookmark.Modules
{
    public class BookmarkThreadFormatting:IBookmarkModule
    {
        public void Init(BookmarkEventManager em, XmlNode node)
        {
            em.BeforeUserBookmarkChange += new UserBookmarkEventHandler(em_BeforeUserBookmarkChange);
        }

        void em_BeforeUserBookmarkChange(UserBookmark userBookmark, Common.GlobalEventArgs e)
        {
            // Deletes and any other state pass through unchanged.
            if (e.State != Common.ObjectState.Create && e.State != Common.ObjectState.Update)
            {
                return;
            }

            if (e.State == Common.ObjectState.Create)
            {
                if (Common.SiteSettingsManager.GetSiteSettings().EnableTrackPostsByIP)
                {
                    userBookmark.UserHostAddress = WebUtils.IPAddress;
                }
            }
            userBookmark.Title = WebUtils.HtmlEncode(userBookmark.Title);
            userBookmark.Body = HtmlScrubber.Clean(userBookmark.Body, false, true);

            if (Common.SiteSettingsManager.GetSiteSettings().EnableCensorship)
            {
                userBookmark.Title = Common.Censors.CensorPost(userBookmark.Title);
                userBookmark.Body = Common.Censors.CensorPost(userBookmark.Body);
            }

            if (Configuration.PRIBENIXConfig.Instance().EnableEmoticon)
            {
                // Runs after scrubbing, so markup produced here is not cleaned again.
                userBookmark.Body = Common.Smilies.EmoticonTransforms(userBookmark.Body);
            }
        }
    }
}
