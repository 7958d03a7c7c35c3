/*
 * Handles a deleted user's gallery content by wiring two user-deletion events to the matching
 * Photos calls, each keyed by the user's ID.
 */
using DalroNia.Common;
using System.Xml;

namespace DalroNia.Gallery.Modules
{
    public class DisposeGalleryForDeleteUser : IGlobalModule
    {
        #region IGlobalModule Members

        public void Init(GlobalEventManager gem, XmlNode node)
        {
            gem.UserDelete += gem_UserDelete;
            gem.UserDeleteAndReassignContent += gem_UserDeleteAndReassignContent;
        }

        private void gem_UserDeleteAndReassignContent(User user, string reassignUserName)
        {
            Photos.DeleteUserAndReassignContent(user.UserID, reassignUserName);
        }

        /// <summary>
        /// The reassign name this event supplies is not passed on; only the user ID reaches
        /// Photos.DeleteUser.
        /// </summary>
        private void gem_UserDelete(User user, string reassignUserName)
        {
            Photos.DeleteUser(user.UserID);
        }

        #endregion
    }
}
