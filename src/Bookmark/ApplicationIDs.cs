/*
 * Gives the bookmark application its numeric ID, 114, as an extension.
 */
using DalroNia.Configuration;

namespace DalroNia.Bookmark
{
    public static class ApplicationIDsExtensions
    {
        public static int Bookmark(this ApplicationIDs applicationIDs) { return 114; }
    }
}
