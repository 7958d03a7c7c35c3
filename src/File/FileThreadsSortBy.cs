using System;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.File
{
    /// <summary>
    /// SortBy enum for FileThreadManager.GetFileThreadsByRelatedToWhomID
    /// </summary>
    public enum FileThreadsSortBy
    {
        /// <summary>
        /// Sorted by PostDate by default. 
        /// * When IncludeStickThreadAtFront is true, FileThreads with a FileThreadContentType of Sticky, Top or 
        ///   System.Nullable without an expiry date will be sorted at the beginning of the results. 
        /// * When IncludeStickThreadAtFront is false, FileThreads' with a FileThreadTypeType of Sticky, Top is 
        ///   sorted by PostDate. FileThreads of type FileThreadContentType.Timeliness is sorted by TimelinessExpires
        ///   otherwise without as the middle sorting key, and no matter what the IncludeStickThreadAtFront value is, 
        ///   FileThreads with a FileThreadTypeType of None, is sorted by PostDate at last.
        /// </summary>
        StickyAndPostDate = 1,

        /// <summary>
        /// Sort by CommentCount, no matter what the IncludeStickThreadAtFront value is.
        /// </summary>
        CommentCount = 2,

        /// <summary>
        /// Sort by HitTimes, no matter what the IncludeStickThreadAtFront is.
        /// </summary>
        HitTimes = 3,

        /// <summary>
        /// Sort by PostDate, no matter what the IncludeStickThreadAtFront is.
        /// </summary>
        PostDate = 4,

        /// <summary>
        /// Sort by download count, no matter what the IncludeStickThreadAtFront value is.
        /// </summary>
        DownloadCount=5
    }

    /// <summary>
    /// SortBy enum for file FullTextQuery
    /// </summary>
    public enum FullTextQueryFileThreadsSortBy
    {
        /// <summary>
        /// Sort by relevance
        /// </summary>
        Relevance = 0,

        /// <summary>
        /// Sort by FileThread's LastUpdatedDate
        /// </summary>
        LastUpdatedDate = 1
    }
}
