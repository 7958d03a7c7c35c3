/*
 * Extends ApplicationIDs with Gallery, which ignores the receiver and always returns the fixed ID
 * 112.
 */
namespace DalroNia.Gallery
{
    public static class ApplicationIDsExtensions
    {
        /// <summary>
        /// Gets
        /// </summary>
        public static int Gallery(this DalroNia.Configuration.ApplicationIDs applicationIDs)
        {
            return 112;
        }
    }
}
