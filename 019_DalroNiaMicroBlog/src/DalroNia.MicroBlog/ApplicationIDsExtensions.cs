using System.Data.Common;

using DalroNia.Common;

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
