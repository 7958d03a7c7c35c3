/*
 * Sets up a photo gallery for each newly created normal user when the gallery configuration turns
 * this on. Init subscribes the handler to the user-change event. The handler first creates an
 * active, searchable, RSS-enabled photo section owned by the user, named from their display name
 * plus a fixed suffix. It then creates a default user category for the same user.
 */
using System;
using DalroNia.Common;
using DalroNia.Configuration;
using System.Xml;

namespace DalroNia.Gallery.Modules
{
    /// <summary>
    /// 自动创建相册
    /// </summary>
    public class AutoCreateGallery : IGlobalModule
    {
        public AutoCreateGallery()
        {
        }

        #region IGlobalModule Members

        public void Init(GlobalEventManager csa, XmlNode node)
        {
            csa.AfterUserChange += this.csa_PostUserUpdate;
        }

        private void csa_PostUserUpdate(User user, GlobalEventArgs e)
        {
            // Updates, other user types and null users are ignored, so setup runs only in the
            // create state.
            if ((user != null) && (user.UserType == UserTypes.NormalUser) && (e.State == ObjectState.Create))
            {
                GalleryConfiguration galleryConfiguration = GalleryConfiguration.Instance();

                if (galleryConfiguration.AutoCreateGallery)
                {
                    PhotoSection section = new PhotoSection();

                    section.OwnerUserID = user.UserID;
                    section.SectionName = user.DisplayName + "的相册";
                    section.IsActive = true;
                    section.DateCreated = DateTime.Now;
                    section.EnableSearch = true;
                    section.EnableRss = true;

                    PhotoSections.CreateSection(section);

                    // The category takes its owner ID from the section just created, so both
                    // records belong to the same user.
                    var userCategory = new DalroNia.Application.UserCategory();

                    userCategory.UserID = section.OwnerUserID;
                    userCategory.CategoryName = "默认相簿";
                    userCategory.DateCreated = DateTime.Now;

                    PhotoCategoryManager.Instance().CreateUserCategory(userCategory);
                }
            }
        }
        #endregion
    }
}
