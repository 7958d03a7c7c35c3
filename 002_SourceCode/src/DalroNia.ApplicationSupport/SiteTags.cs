using DalroNia.Common;
using DalroNia.Framework;

namespace DalroNia.Application
{
    public enum SiteTagsSortBy
    {
        LastModified,
        ItemCount,
        UserCount
    }
}
