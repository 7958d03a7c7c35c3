/*
 * Awards points when a blog item is rated. On a Rate event from the blog application, it looks up
 * the point rule for rating a blog thread and creates point records for the user who gave the
 * rating. Nothing is recorded if that user or that rule is missing.
 */
using System.Collections.Generic;
using System.Text;
using DalroNia.Common;
using DalroNia.Application;
using DalroNia.Configuration;
using System.Xml.Linq;

namespace DalroNia.Blog.Modules
{
    public class DisposePointForRate : IServiceModule
    {
        public void Init(ServiceEventManager em, XElement node)
        {
            em.Rate += new RateEventHandler(em_Rate);
        }

        private void em_Rate(Rating rating, GlobalEventArgs e)
        {
            if (e.ApplicationID == ApplicationIDs.Instance().Blog())
            {
                UserPointItemRole blogForum = null;
                string reason = string.Empty;

                User userFrom = Users.GetUser(rating.UserID, false);

                if (userFrom == null) return;

                blogForum = Points.GetUserPointItemRole(UserPointItemKeys.Instance().RateBlogThread());
                reason = ResourceManager.GetString("Title_Point_RateBlogThread", userFrom.Language, e.ApplicationID);
                

                if (blogForum == null) return;

                // The item name uses the current request's language, while the reason uses the
                // rater's own language, so the two can differ.
                List<UserPointRecord> records = Points.PopulateUserPointRecords(blogForum, rating.UserID, blogForum.GetMultilingualItemName(Globals.GetCurrentUserLanguage()), reason);
                Points.CreateUserPointRecords(records);
            }
        }
    }
}
