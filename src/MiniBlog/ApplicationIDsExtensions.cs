/*
 * Extension on ApplicationIDs that ignores the instance and always returns the constant 120.
 */
using DalroNia.Configuration;

namespace DalroNia.MiniBlog
{
    public static class ApplicationIDsExtensions
    {
        /// <summary>
        /// 迷你博客的应用ID
        /// </summary>
        public static int MiniBlog(this ApplicationIDs applicationIDs)
        {
            return 120;
        }
    }
}
