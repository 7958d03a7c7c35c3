using System;
using DalroNia.Common;

namespace DalroNia.File
{
    /// <summary>
    /// FileSectionActiveStatus
    /// </summary>
    public enum FileSectionActiveStatus
    {
        /// <summary>
        /// The values are explicit, so casting from an integer flag maps 0 to not active and 1 to
        /// active. Other integers give no named member.
        /// </summary>
        NotActive = 0,
        IsActive = 1
    }

    /// <summary>
    /// FileSectionsSortBy is an Enum which indicates the sorting key of a list of clubs.
    /// </summary>
    public enum FileSectionsSortBy
    {
        /// <summary>
        /// Sort by the club created on date.
        /// </summary>
        DateCreated = 1,

        /// <summary>
        /// Sorted by club points.
        /// </summary>
        Points = 2,

        /// <summary>
        /// Sort by the post count.
        /// </summary>
        PostCount = 3,

        /// <summary>
        /// Sort by the comment count.
        /// </summary>
        CommentCount = 6,

        /// <summary>
        /// Sort by week hit times.
        /// </summary>
        WeekHitTimes = 11,

        /// <summary>
        /// Sort by total hit times.
        /// </summary>
        HitTimes = 12
    }
}
