/*
 * Supplies the fixed application ID that NewsEventManager puts into the event arguments it raises.
 */
namespace DalroNia.News
{
    public static class ApplicationIDsExtensions
    {
        /// <summary>
        /// 新闻的应用ID
        /// </summary>
        public static int News(this DalroNia.Configuration.ApplicationIDs applicationIDs)
        {
            return 117;
        }
    }
}
