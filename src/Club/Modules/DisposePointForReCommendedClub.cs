/*
 * Awards points to a recommended item's author when a recommendation is created in the club
 * application. Init attaches the handler only when site points are enabled; the handler looks up
 * the point rule, builds records and saves them.
 */
namespace DalroNia.Club.Modules
{
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;

    using DalroNia.Common;
    using DalroNia.Configuration;

    public class DisposePointForReCommendedClub : IGlobalModule
    {
        public void Init(GlobalEventManager gem, XmlNode node)
        {
            // Checked once at Init, so changing the points setting later neither attaches nor
            // detaches the handler.
            if (SiteSettingsManager.GetSiteSettings().EnablePoints)
            {
                gem.RecommendedItemChange += new RecommendedItemEventHandler(gem_RecommendedItemChange);
            }
        }


        void gem_RecommendedItemChange(RecommendedItem commendedItem, GlobalEventArgs e)
        {
            // Other applications and states other than Create earn nothing.
            if (e.ApplicationID == ApplicationIDs.Instance().Club() && e.State == ObjectState.Create)
            {
                User currentUser = Users.GetUser(commendedItem.AuthorUserID, false);
                if (currentUser == null)
                    return;

                string activityTitle = string.Empty;

                string keyName = string.Empty;
                UserPointItemRole item = null;

                keyName = UserPointItemKeys.Instance().RecommendedClub();

                item = Points.GetUserPointItemRole(keyName);

                // Without a configured rule for this key, no points are recorded.
                if (item == null)
                    return;

                activityTitle = string.Format(ResourceManager.GetString("Title_Pattern_Point_RecommendedClub", currentUser.Language, e.ApplicationID), commendedItem.ItemName);

                // The rule name uses the current user's language, while the title uses the
                // author's.
                List<UserPointRecord> records = Points.PopulateUserPointRecords(item, commendedItem.AuthorUserID, item.GetMultilingualItemName(Globals.GetCurrentUserLanguage()), activityTitle);

                Points.CreateUserPointRecords(records);

            }
        }
    }
}
