/*
 * Extends the configured application ID set with the forum's fixed application ID, 113.
 */
namespace DalroNia.Forum
{
    public static class ApplicationIDsExtensions
    {
        /// <summary>
        /// 论坛的应用ID
        /// </summary>
        public static int Forum(this DalroNia.Configuration.ApplicationIDs applicationIDs)
        {
            return 113;
        }
    }
}
