/*
 * Enumerates the user-domain blog submenus, with the fixed values 1, 10 and 20.
 */
using System.Web;

namespace DalroNia.Blog.Controllers
{
    public enum BlogUserDomainSubMenus
    {
        myBlog = 1,
        friendBlog = 10,
        siteBlog = 20
    }
}
