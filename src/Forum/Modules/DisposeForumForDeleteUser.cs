/*
 * Removes or reassigns a user's forum content when the user is deleted, by subscribing to the two
 * global user deletion events. Errors are logged and not rethrown, so a forum failure does not
 * propagate to the code that raised the event.
 */
namespace DalroNia.Forum.Modules
{
    using System;
    using System.Xml;
    using DalroNia.Common;
    using DalroNia.Utils;

    public class DisposeForumForDeleteUser : IGlobalModule
    {
        public void Init(GlobalEventManager gem, XmlNode node)
        {
            gem.UserDelete += new UserDeleteEventHandler(gem_UserDelete);
            gem.UserDeleteAndReassignContent += new UserDeleteEventHandler(gem_UserDeleteAndReassignContent);
        }

        /// <summary>
        /// Reassignment runs for every user type and passes on the name of the user who receives
        /// the content.
        /// </summary>
        void gem_UserDeleteAndReassignContent(User user, string reassignUserName)
        {
            try
            {
                ForumThreads.DeleteUserAndReassignContent(user.UserID, reassignUserName);
            }
            catch (Exception ex)
            {
                Logger logger = LoggerFactory.GetLogger();
                logger.Error("删除用户并转移其论坛内容时出现错误", ex);
            }
        }

        void gem_UserDelete(User user, string reassignUserName)
        {
            try
            {
                // Plain deletion only touches forum data for general users; content of other user
                // types is left untouched here.
                if(user.UserType == UserTypes.General)
                    ForumThreads.DeleteUser(user.UserID);
            }
            catch (Exception ex)
            {
                Logger logger = LoggerFactory.GetLogger();
                logger.Error("删除用户并转移其论坛内容时出现错误", ex);
            }
        }
    }
}
