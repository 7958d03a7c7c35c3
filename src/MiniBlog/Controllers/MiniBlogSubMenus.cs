/*
 * Enumerates two mini-blog sub-menu entries, threads and comments, with fixed explicit values.
 */
namespace DalroNia.MiniBlog.Controllers
{
    public enum MiniBlogSubMenus
    {
        MiniBlogThreads = 12,
        MiniBlogComments = 21,
    }
}
