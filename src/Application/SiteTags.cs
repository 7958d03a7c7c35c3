/*
 * Sort keys for site tags, where synonym names used by other applications share a value with the
 * base member.
 */
using DalroNia.Common;
using DalroNia.Framework;

namespace DalroNia.Application
{
    public enum SiteTagsSortBy
    {
        LastModified,
        ItemCount,
        UserCount,

        // 其它应用使用的名称：同义的名称取同一个值
        ByLastModified = LastModified,
        /// <summary>
        /// Because these names duplicate values, Enum.ToString on such a value may return any of
        /// the synonyms, so compare values rather than names.
        /// </summary>
        LastUpdated = LastModified,
        ByItemCount = ItemCount,
        Items = ItemCount,
        TotalUsed = ItemCount,
        ReferenceCount = ItemCount,
        ByUserCount = UserCount,
        Users = UserCount,
        /// <summary>
        /// UserCount is implicitly 2, so the explicit values continue at 3; any new member given an
        /// existing value silently becomes an alias.
        /// </summary>
        DateCreated = 3,
        TagName = 4,
        StatByMonth = 5
    }
}
