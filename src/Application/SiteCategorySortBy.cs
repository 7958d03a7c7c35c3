/*
 * Handler signature for moving or merging one site category into another, plus the sort keys for
 * category lists.
 */
using DalroNia.Common;
using DalroNia.Framework;

namespace DalroNia.Application
{
    public delegate void SiteCategoryMoveOrMergeEventHandler(SiteCategory fromSiteCategory, SiteCategory toSiteCategory);

    public enum SiteCategorySortBy
    {
        DisplayOrder = 1,

        CumulateItemCount = 2,

        ItemCount = 3
    }
}
