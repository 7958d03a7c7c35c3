/*
 * Removes a deleted user's blog content when the global event manager raises user-deletion events.
 * One handler deletes the content outright, and the other hands it to another user given by name.
 * Each handler catches and logs any exception, so a blog failure does not reach the code that
 * raised the event.
 */
using System;
using System.Xml.Linq;
using DalroNia.Common;
using DalroNia.Blog;

namespace DalroNia.Blog.Modules
{
    public class DisposeBlogForDeleteUser : IGlobalModule
    {
        public void Init(GlobalEventManager gem, System.Xml.XmlNode node)
        {
            gem.UserDelete += new UserDeleteEventHandler(gem_UserDelete);
            gem.UserDeleteAndReassignContent += new UserDeleteEventHandler(gem_UserDeleteAndReassignContent);
        }

        private void gem_UserDeleteAndReassignContent(User user, string reassignUserName)
        {
            try
            {
                BlogThreads.DeleteUserAndReassignContent(user.UserID, reassignUserName);
            }
            catch (Exception ex)
            {
                Logger logger = LoggerFactory.GetLogger();
                logger.Error("删除用户并转移其博客内容时出现错误", ex);
            }
        }

        private void gem_UserDelete(User user, string reassignUserName)
        {
            try
            {
                BlogThreads.DeleteUser(user.UserID);
            }
            catch (Exception ex)
            {
                Logger logger = LoggerFactory.GetLogger();
                logger.Error("删除用户博客内容时出现错误", ex);
            }
        }
    }
}
