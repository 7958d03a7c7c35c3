/*
 * Creates a blog section for a newly created system user when automatic creation is enabled in the
 * weblog configuration. Init subscribes the handler to the global AfterUserChange event. The
 * handler ignores null users, users who are not system users, and any change that is not a create.
 */
using System.Xml;
using DalroNia.Common;
using System.Xml.XPath;
using DalroNia;
using DalroNia.Configuration;
namespace DalroNia.Blog.Modules
{
    /// <summary>
    /// 自动为用户创建博客
    /// </summary>
    public class AutoCreateBlog : IGlobalModule
    {
        public void Init(GlobalEventManager pa, XmlNode node)
        {
            pa.AfterUserChange += new UserEventHandler(pa_PostUserUpdate);
        }

        private void pa_PostUserUpdate(DalroNia.Common.User user, GlobalEventArgs e)
        {
            if (user != null && user.UserType == UserTypes.SystemUser)
            {
                if (e.State == ObjectState.Create)
                {
                    WeblogConfiguration config = WeblogConfiguration.Instance();
                    if (config.EnableAutoCreate)
                    {
                        BlogSection item = new BlogSection();
                        item.OwnerUserID = user.UserID;
                        // The new section is active and searchable, is owned by the user, and is
                        // named after the user's display name.
                        item.SectionName = user.DisplayName + "的博客";
                        item.IsActive = true;
                        item.EnableSearch = true;
                        item.EnableAggBugs = true;
                        BlogSections.Create(item);
                    }
                }
            }
        }
    }
}
