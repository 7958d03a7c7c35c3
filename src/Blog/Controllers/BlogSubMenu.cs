/*
 * Lists the blog management submenu entries, each pinned to a fixed integer value.
 */
using System.Web;

namespace DalroNia.Blog.Controllers
{
    public enum BlogSubMenu
    {
        ManageBlogThreads = 2401,
        ManageBlogComments = 2406,
        ManageBlogSiteCategories = 2409,
        ManageBlogThreadTypes = 2411,
        ManageSiteTags = 2412
    }
}
