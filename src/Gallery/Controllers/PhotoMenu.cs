/*
 * Declares the gallery photo sub-menu entries with fixed numeric identifiers.
 */
namespace DalroNia.Gallery.Controllers
{
    public enum PhotoSubMenu { ManagePhotos = 2501, ManagePhotoComments = 2506, ManagePhotoSiteCategories = 2509 }
}
