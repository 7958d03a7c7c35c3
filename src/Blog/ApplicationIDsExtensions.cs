/*
 * Adds an extension method on ApplicationIDs that returns the blog application's fixed ID, 111.
 */
using DalroNia.Configuration;

namespace DalroNia.Blog
{
    public static class ApplicationIDsExtensions
    {
        /// <summary>
        /// 博客的应用ID
        /// </summary>
        public static int Blog(this ApplicationIDs applicationIDs)
        {
            return 111;
        }
    }
}
