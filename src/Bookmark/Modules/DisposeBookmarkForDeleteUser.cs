/*
 * Ties user deletion to bookmarks: a plain delete removes the user's bookmarks, while
 * delete-and-reassign hands them to the named user; the plain handler ignores the reassign name.
 */
using DalroNia.Common;
using System.Xml;

namespace DalroNia.Bookmark.Modules
{
    public class DisposeBookmarkForDeleteUser : IGlobalModule
    {
        public void Init(GlobalEventManager gem, XmlNode node)
        {
            gem.UserDelete += new UserDeleteEventHandler(gem_UserDelete);
            gem.UserDeleteAndReassignContent += new UserDeleteEventHandler(gem_UserDeleteAndReassignContent);
        }

        void gem_UserDeleteAndReassignContent(User user, string reassignUserName)
        {
            Bookmarks.DeleteUserAndReassignContent(user.UserID, reassignUserName);
        }

        void gem_UserDelete(User user, string reassignUserName)
        {
            Bookmarks.DeleteUser(user.UserID);
        }
    }
}
