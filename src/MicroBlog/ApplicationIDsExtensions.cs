/*
 * Extends ApplicationIDs with a MicroBlog method that returns the fixed application ID 121.
 */
using System.Data.Common;

using DalroNia.Configuration;

namespace DalroNia.MicroBlog
{
    public static class ApplicationIDsExtensions
    {
        public static int MicroBlog(this ApplicationIDs applicationIDs)
        {
            return 121;
        }
    }
}
