/*
 * Sort keys for application tag lists: LastModified is 0 and ItemCount is 1, both implicit.
 */
using DalroNia.Common;

namespace DalroNia.Application
{
    public enum ApplicationTagsSortBy
    {
        LastModified,
        ItemCount
    }

    
}
