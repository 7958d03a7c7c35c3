/*
 * Before one site category is merged into another, reassigns bookmarks from the source category ID
 * to the target category ID.
 */
using DalroNia.Application;
using System.Xml;

namespace DalroNia.Bookmark.Modules
{
    public class UpdateBookmarkSiteCategoryForMerge : IApplicationSupportModule
    {
        public void Init(ApplicationSupportEventManager em, XmlNode node)
        {
            em.BeforeSiteCategoryMerge += new SiteCategoryMoveOrMergeEventHandler(em_BeforeSiteCategoryMerge);
        }

        void em_BeforeSiteCategoryMerge(Application.SiteCategory fromSiteCategory, Application.SiteCategory toSiteCategory)
        {
            Bookmarks.UpdateBookmarkSiteCategories(fromSiteCategory.CategoryID, toSiteCategory.CategoryID);
        }
    }
}
