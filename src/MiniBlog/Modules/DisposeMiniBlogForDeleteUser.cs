/*
 * Attaches one handler to both user-deletion events that removes the deleted user's mini-blog data
 * through MiniBlogs.DeleteUser. The reassignment user name is ignored, so neither event reassigns
 * mini-blog content.
 */
using System.Xml;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.MiniBlog;

namespace DalroNia.MiniBlog.Modules
{
	/// <summary>
	/// 删除用户时删除其迷你博客
	/// </summary>
	public class DisposeMiniBlogForDeleteUser : IGlobalModule
	{
		/// <summary>
		/// 初始化这个模块
		/// </summary>
		public void Init(GlobalEventManager gem, XmlNode node)
		{
			gem.UserDelete += new UserDeleteEventHandler(gem_UserDelete);
			gem.UserDeleteAndReassignContent += new UserDeleteEventHandler(gem_UserDelete);
		}

		private void gem_UserDelete(User user, string reassignUserName)
		{
			DalroNia.MiniBlog.MiniBlogs.DeleteUser(user.UserID);
		}

	}
}
