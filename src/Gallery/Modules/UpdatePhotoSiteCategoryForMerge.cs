/*
 * Moves gallery photos from the source site category's ID to the target's through
 * Photos.UpdatePhotoSiteCategories, hooked to the event raised before a site category merge.
 */
using DalroNia.Application;
using System.Xml;
using DalroNia.Gallery;

namespace DalroNia.Gallery.Modules
{
    public class UpdatePhotoSiteCategoryForMerge: IApplicationSupportModule
    {
        public void Init(ApplicationSupportEventManager em, XmlNode node)
        {
            em.BeforeSiteCategoryMerge += new SiteCategoryMoveOrMergeEventHandler(em_BeforeSiteCategoryMerge);
        }

        void em_BeforeSiteCategoryMerge(SiteCategory fromSiteCategory, SiteCategory toSiteCategory)
        {
            Photos.UpdatePhotoSiteCategories(fromSiteCategory.CategoryID, toSiteCategory.CategoryID);
        }
    }
}
