/*
 * Static service for photo sections, one per owner user and keyed by owner ID. Create and update
 * scrub HTML from the name and description, and censor both when the site enables censorship. They
 * raise events before and after the data provider write and then invalidate cached sections.
 * Deleting a gallery removes the section record and the attachment directories of the owner's
 * threads. Reads are cached per owner and per query key in the shared Gallery cache.
 */
using System;
using System.Collections.Generic;

using DalroNia.Caching;

using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.Gallery
{
    /// <summary>
    /// 照片分类管理类
    /// </summary>
    public static class PhotoSections
    {
        /// <summary>
        /// This is the Gallery cache manager, the same one PhotoComments uses.
        /// </summary>
        private static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().Gallery());

        /// <summary>
        /// 创建照片分类
        /// </summary>
        public static void CreateSection(PhotoSection photoSection)
        {
            // The creation time is set here from the server's local clock; UpdateSection leaves it
            // unchanged.
            photoSection.DateCreated = DateTime.Now;

            // HTML is scrubbed before censoring, so the censor only sees text that has already
            // been cleaned.
            photoSection.SectionName = HtmlScrubber.Clean(photoSection.SectionName, true, true);
            photoSection.Description = HtmlScrubber.Clean(photoSection.Description, true, true);

            if (SiteSettingsManager.GetSiteSettings().EnableCensorship)
            {
                photoSection.SectionName = Censors.CensorPost(photoSection.SectionName);
                photoSection.Description = Censors.CensorPost(photoSection.Description);
            }

            GalleryDataProvider service = GalleryDataProvider.Instance();

            PhotoEvents.BeforePhotoSectionChange(photoSection, ObjectState.New);
            service.CreateUpdateSection(photoSection, DataProviderAction.Create);
            PhotoEvents.AfterPhotoSectionChange(photoSection, ObjectState.New);

            // Create only drops the cached section lists; no single-section entry is removed here.
            CacheManager.RemoveItemsByStartsWith("PhotoSections::");
        }

        /// <summary>
        /// 更新照片分类
        /// </summary>
        public static void UpdateSection(PhotoSection photoSection)
        {
            photoSection.SectionName = HtmlScrubber.Clean(photoSection.SectionName, true, true);
            photoSection.Description = HtmlScrubber.Clean(photoSection.Description, true, true);

            if (SiteSettingsManager.GetSiteSettings().EnableCensorship)
            {
                photoSection.SectionName = Censors.CensorPost(photoSection.SectionName);
                photoSection.Description = Censors.CensorPost(photoSection.Description);
            }

            GalleryDataProvider service = GalleryDataProvider.Instance();

            PhotoEvents.BeforePhotoSectionChange(photoSection, ObjectState.SimpleUpdate);
            service.CreateUpdateSection(photoSection, DataProviderAction.Update);
            PhotoEvents.AfterPhotoSectionChange(photoSection, ObjectState.SimpleUpdate);

            CacheManager.RemoveItemsByStartsWith("PhotoSections::");
            // The owner's single cached section is removed too, for example PhotoSection:42 for
            // owner 42.
            CacheManager.Remove(string.Format("PhotoSection:{0}", photoSection.OwnerUserID));
        }

        /// <summary>
        /// 删除相册
        /// </summary>
        public static void DeleteGallery(int ownerUserID)
        {
            // The section is looked up through the cache and then handed to the overload that does
            // the deleting.
            PhotoSection photoSection = GetSection(ownerUserID);

            DeleteGallery(photoSection);
        }

        /// <summary>
        /// 删除相册
        /// </summary>
        public static void DeleteGallery(PhotoSection photoSection)
        {
            GalleryDataProvider service = GalleryDataProvider.Instance();

            PhotoEvents.BeforePhotoSectionChange(photoSection, ObjectState.Delete);
            // The section record is deleted first, then the attachment directory of each of the
            // owner's threads, and only then does the after-event fire.
            service.DeleteSection(photoSection.OwnerUserID);
            GalleryAttachmentManager.Instance().DeleteAttachmentsByOwnerID(photoSection.OwnerUserID);
            PhotoEvents.AfterPhotoSectionChange(photoSection, ObjectState.Delete);

            CacheManager.RemoveItemsByStartsWith("PhotoSections::");
            CacheManager.Remove(string.Format("PhotoSection:{0}", photoSection.OwnerUserID));
        }

        /// <summary>
        /// 获取照片分类
        /// </summary>
        public static PhotoSection GetSection(int ownerUserID)
        {
            return GetSection(ownerUserID, true);
        }

        /// <summary>
        /// 获取照片分类
        /// </summary>
        public static PhotoSection GetSection(int ownerUserID, bool useCache)
        {
            string key = string.Format("PhotoSection:{0}", ownerUserID);

            PhotoSection data = null;

            if (useCache)
                data = CacheManager.Get(key) as PhotoSection;

            if (data == null)
            {
                GalleryDataProvider service = GalleryDataProvider.Instance();
                data = service.GetSection(ownerUserID);

                if (useCache)
                    CacheManager.Add(key, data, PRIBENIXCacheManager.CachingExpirationType.UsualSingleObject);
            }

            return data;
        }

        /// <summary>
        /// 获取照片分类集合
        /// </summary>
        public static PagingDataSet<PhotoSection> GetSections(PhotoSectionQuery query)
        {
            return GetSections(query, true);
        }

        /// <summary>
        /// 获取照片分类集合
        /// </summary>
        public static PagingDataSet<PhotoSection> GetSections(PhotoSectionQuery query, bool useCache)
        {
            // List entries are keyed by query.CacheKey. Create, update and delete drop every key
            // starting with PhotoSections::, so they only reach list keys in that form.
            string key = query.CacheKey;

            PagingDataSet<PhotoSection> data = null;

            if (useCache)
                data = CacheManager.Get(key) as PagingDataSet<PhotoSection>;

            if (data == null)
            {
                GalleryDataProvider service = GalleryDataProvider.Instance();
                data = service.GetSections(query);

                if (useCache)
                    CacheManager.Add(key, data, PRIBENIXCacheManager.CachingExpirationType.UsualObjectCollection);
            }

            return data;
        }
    }
}
