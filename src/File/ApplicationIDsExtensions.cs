/*
 * Supplies the fixed application ID 115 for the file application; FileEventManager attaches it to
 * the event arguments it raises.
 */
namespace DalroNia.File
{
    /// <summary>
    /// 文件应用的ApplicationID
    /// </summary>
    public static class ApplicationIDsExtensions
    {
        /// <summary>
        /// 文件
        /// </summary>
        public static int File(this DalroNia.Configuration.ApplicationIDs applicationIDs)
        {
            return 115;
        }
    }
}
