/*
 * Before two site categories are merged, moves events from the source category to the target. This
 * happens only when both categories belong to the Event application; merges in any other
 * application, or across applications, leave events untouched.
 */
using System.Web;
using DalroNia.Common;
using DalroNia.Application;
using DalroNia.Configuration;
using System.Xml.Linq;

namespace DalroNia.Event.Modules
{
    //合并站点分类时更新活动站点分类
    public class UpdateEventSiteCategoryForMerge : IServiceModule
    {
        #region IServiceModule 成员

        public void Init(ServiceEventManager em, XElement node)
        {
            em.BeforeSiteCategoryMerge += new SiteCategoryMoveOrMergeEventHandler(em_BeforeSiteCategoryMerge);
        }

        void em_BeforeSiteCategoryMerge(SiteCategory fromSiteCategory, SiteCategory toSiteCategory)
        {
            if (fromSiteCategory.ApplicationID == ApplicationIDs.Instance().Event()
                && toSiteCategory.ApplicationID == fromSiteCategory.ApplicationID)
                EventThreads.UpdateEventSiteCategories(fromSiteCategory.CategoryID, toSiteCategory.CategoryID);
        }

        #endregion
    }
}
