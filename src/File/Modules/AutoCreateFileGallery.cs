/*
 * Creates a personal file section for each newly created member when auto-creation is enabled in
 * FileSectionConfiguration. Init subscribes pa_PostUserUpdate to AfterUserChange, and the handler
 * acts only on Member users whose event state is Create, so later updates and other user types
 * create nothing.
 */
using System.Xml;
using DalroNia.Common;

namespace DalroNia.File.Modules
{
    public class AutoCreateFileGallery:IGlobalModule
    {
        /// <summary>
        /// Initialize the module
        /// </summary>
        public void Init(GlobalEventManager manager, XmlNode node)
        {
            manager.AfterUserChange += new UserEventHandler(pa_PostUserUpdate);
        }

        private void pa_PostUserUpdate(User user, GlobalEventArgs e)
        {
            //用户创建成功后，自动创建该用户的文件空间
            if (user != null && user.UserType == UserTypes.Member && e.State == ObjectState.Create)
            {
                FileSectionConfiguration configuration = FileSectionConfiguration.Instance();
                if (configuration.EnableAutoCreate)
                {
                    FileSection fileSection = new FileSection();
                    fileSection.OwnerUserID = user.UserID;
                    // The section is named from the display name; e.g. "abc" gives "abc的文件".
                    fileSection.SectionName = string.Format("{0}的文件", user.DisplayName);
                    fileSection.IsActive = true;
                    fileSection.EnableSearch = true;
                    FileSections.Create(fileSection);
                }
            }
        }
    }
}
