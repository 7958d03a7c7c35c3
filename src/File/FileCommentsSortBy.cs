/*
 * Defines the sort keys for file comments; post date is the only one.
 */
using DalroNia.Common;

namespace DalroNia.File
{
    /// <summary>
    /// FileCommentsSortBy
    /// </summary>
    public enum FileCommentsSortBy
    {
        PostDate = 1
    }
}
