/*
 * Manages gallery photos: creating, replacing, deleting, querying, rating, and marking them
 * essential, sticky, audited or site-categorised. Writes go through GalleryDataProvider;
 * single-photo changes are wrapped in PhotoEvents calls, and most operations end by removing cache
 * entries by key prefix. Single photos are cached under "Photo:{id}-...", query results under
 * PhotoQuery.CacheKey ("Photos::..."), page positions under "PhotoPageIndex:" and ratings under
 * "PhotoRatings:". Batch operations drop every key starting with "Photo". Uploaded image bytes are
 * buffered in memory, so EXIF can be read first and the same bytes then stored as the attachment.
 */
using System;
using System.Collections.Generic;
using System.IO;

using DalroNia.Application;
using DalroNia.Caching;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Utils;

using MiroVel.ImageMetadata;

namespace DalroNia.Gallery
{
    /// <summary>
    /// 照片管理类: 照片的创建、更新、删除、查询、评分、精华与置顶, 以及照片的 EXIF
    /// </summary>
    public static class Photos
    {
        /// <summary>
        /// Shared by every method here; all keys below live in this one manager, so a prefix
        /// removal in one method also drops entries cached by the others.
        /// </summary>
        private static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().Gallery());

        #region Create/Update/Delete

        /// <summary>
        /// 创建照片: 保存照片记录与图片文件, 并读取图片的 EXIF
        /// </summary>
        public static void CreatePicture(Photo photo, Stream contentStream)
        {
            // Auditing sets the initial status: owners needing review get Wait and everyone else
            // gets Approved, overwriting whatever status the caller set.
            if (Auditings.NeedAuditing(photo.OwnerUserID, AuditingItemKeys.Photo, AuditingStrictDegrees.Normal))
                photo.AuditingStatus = AuditingStatuses.Wait;
            else
                photo.AuditingStatus = AuditingStatuses.Approved;

            // A blank subject falls back to the uploaded file name without its extension, so
            // "beach 01.jpg" becomes "beach 01".
            if (string.IsNullOrEmpty(photo.Subject) && photo.Attachment != null && !string.IsNullOrEmpty(photo.Attachment.FileName))
                photo.Subject = Path.GetFileNameWithoutExtension(photo.Attachment.FileName);
            // The IP is only filled in while a web request is in progress; callers outside a
            // request keep the value they gave.
            if (string.IsNullOrEmpty(photo.UserHostAddress) && System.Web.HttpContext.Current != null)
                photo.UserHostAddress = WebUtils.IPAddress;

            // The upload is buffered before any event or database work, so its bytes can be read
            // twice (EXIF first, then storage) whether or not the source can seek.
            MemoryStream imageStream = CopyToMemory(contentStream);

            PhotoEvents.BeforePhotoThreadChange(photo, ObjectState.Create);

            GalleryDataProvider service = GalleryDataProvider.Instance();
            // The record must exist first, because SaveAttachmentAndMetadata relies on the
            // ThreadID it yields to link the attachment and the metadata.
            service.CreatePhoto(photo);

            SaveAttachmentAndMetadata(photo, imageStream);

            PhotoEvents.AfterPhotoThreadChange(photo, ObjectState.Create);

            // A new photo changes list and page-index results, so those caches are dropped; no
            // single-photo entry exists for it yet.
            ClearPhotosCache(photo.OwnerUserID);
        }

        /// <summary>
        /// 更新照片
        /// </summary>
        public static void UpdatePhoto(Photo photo)
        {
            PhotoEvents.BeforePhotoThreadChange(photo, ObjectState.Update);

            // Only the record is saved here; the image file and its EXIF stay as they are.
            GalleryDataProvider.Instance().UpdatePhoto(photo);

            PhotoEvents.AfterPhotoThreadChange(photo, ObjectState.Update);

            ClearPhotoCache(photo);
        }

        /// <summary>
        /// 更新照片并替换图片文件
        /// </summary>
        public static void UpdatePhoto(Photo photo, Stream contentStream)
        {
            // The upload is buffered before the old files are deleted, so a stream that fails to
            // copy throws before anything is removed.
            MemoryStream imageStream = CopyToMemory(contentStream);

            PhotoEvents.BeforePhotoThreadChange(photo, ObjectState.Update);

            // Old attachments are removed by ThreadID before the new one is created.
            // SaveAttachmentAndMetadata then saves the photo record and replaces its metadata; the
            // auditing status is not re-evaluated.
            GalleryAttachmentManager.Instance().DeleteAttachmentsByAssociateID(photo.ThreadID);
            SaveAttachmentAndMetadata(photo, imageStream);

            PhotoEvents.AfterPhotoThreadChange(photo, ObjectState.Update);

            ClearPhotoCache(photo);
        }

        /// <summary>
        /// 删除照片及其图片文件
        /// </summary>
        public static void DeletePicture(Photo photo)
        {
            PhotoEvents.BeforePhotoThreadChange(photo, ObjectState.Delete);

            // The record is deleted before its files, and the in-memory photo is still used
            // afterwards for the event and the cache keys.
            GalleryDataProvider.Instance().DeletePhoto(photo.ThreadID);
            GalleryAttachmentManager.Instance().DeleteAttachmentsByAssociateID(photo.ThreadID);

            PhotoEvents.AfterPhotoThreadChange(photo, ObjectState.Delete);

            ClearPhotoCache(photo);
        }

        /// <summary>
        /// 删除用户的全部照片及其相册
        /// </summary>
        public static void DeleteUser(int userID)
        {
            // Each photo is reloaded without the cache and without the public filter, so private
            // photos are included and no cache entry is read or added for them.
            foreach (int threadID in GalleryDataProvider.Instance().GetThreadIDs(userID))
            {
                Photo photo = GetPhoto(threadID, false, false, false);
                // A vanished ID is skipped. Every deletion goes through DeletePicture, so each
                // photo fires its events and has its files removed.
                if (photo != null)
                    DeletePicture(photo);
            }

            foreach (UserCategory category in PhotoCategoryManager.Instance().GetUserCategories(userID))
                PhotoCategoryManager.Instance().DeleteUserCategory(category.CategoryID, userID);

            PhotoSection section = PhotoSections.GetSection(userID, false);
            if (section != null)
                PhotoSections.DeleteGallery(section);

            // Runs even when the user had no photos, where no DeletePicture call would have
            // cleared the lists.
            ClearPhotosCache(userID);
        }

        /// <summary>
        /// 删除用户时把其照片转给另一用户
        /// </summary>
        public static void DeleteUserAndReassignContent(int userID, string reassignUserName)
        {
            // Ownership moves in one provider call with no per-photo events. Any cached photo or
            // list may now show the old owner, so every key starting with "Photo" is dropped,
            // which includes the Photos::, PhotoPageIndex:, PhotoRatings: and PhotoSections::
            // keys.
            GalleryDataProvider.Instance().DeleteUserAndReassignContent(userID, reassignUserName);

            CacheManager.RemoveItemsByStartsWith("Photo");
        }

        #endregion

        #region Get

        /// <summary>
        /// 获取照片(不过滤非公开的照片)
        /// </summary>
        public static Photo GetPhoto(int threadID)
        {
            // Reads through the cache with no public filter and no tags, i.e. key
            // "Photo:{id}-PF:False-IT:False".
            return GetPhoto(threadID, false, false, true);
        }

        /// <summary>
        /// 获取照片
        /// </summary>
        /// <param name="includeTags">是否同时取出标签</param>
        /// <param name="isPublicFilter">是否只取公开的照片</param>
        public static Photo GetPhoto(int threadID, bool includeTags, bool isPublicFilter, bool useCache)
        {
            // The flags are part of the key, so each filter and tag combination of one photo is
            // cached separately; clearing uses the "Photo:{id}-" prefix to reach them all.
            string key = string.Format("Photo:{0}-PF:{1}-IT:{2}", threadID, isPublicFilter, includeTags);

            Photo photo = null;
            if (useCache)
                photo = CacheManager.Get(key) as Photo;

            if (photo == null)
            {
                photo = GalleryDataProvider.Instance().GetPhoto(threadID, isPublicFilter, includeTags);

                // A missing photo is not cached, so repeated lookups of an absent ID reach the
                // provider each time.
                if (useCache && photo != null)
                    CacheManager.Add(key, photo, PRIBENIXCacheManager.CachingExpirationType.SingleObject);
            }

            return photo;
        }

        /// <summary>
        /// 获取照片列表
        /// </summary>
        public static PagingDataSet<Photo> GetPhotos(PhotoQuery query)
        {
            return GetPhotos(query, true);
        }

        /// <summary>
        /// 获取照片列表
        /// </summary>
        public static PagingDataSet<Photo> GetPhotos(PhotoQuery query, bool useCache)
        {
            // The key is built from every query field, so two queries that differ only in page
            // index share no entry.
            string key = query.CacheKey;

            PagingDataSet<Photo> data = null;
            if (useCache)
                data = CacheManager.Get(key) as PagingDataSet<Photo>;

            if (data == null)
            {
                data = GalleryDataProvider.Instance().GetPhotos(query);

                if (useCache)
                    CacheManager.Add(key, data, PRIBENIXCacheManager.CachingExpirationType.UsualObjectCollection);
            }

            return data;
        }

        /// <summary>
        /// 照片在查询结果中所在的页码(从1开始)
        /// </summary>
        public static int GetPageIndex(PhotoQuery query, int threadID, bool useCache)
        {
            string key = string.Format("PhotoPageIndex:{0}-{1}", threadID, query.CacheKey);

            object cached = useCache ? CacheManager.Get(key) : null;
            if (cached != null)
                return (int)cached;

            // The provider's 1-based position of the photo within the query result is turned into
            // a page. Position 45 with page size 20 gives (44 / 20) + 1 = 3, and position 40 gives
            // 2. A position of 0 or less maps to page 1.
            int order = GalleryDataProvider.Instance().GetPhotoOrder(threadID, query);
            // A non-positive page size is treated as 1, which avoids dividing by zero and makes
            // the page equal to the position.
            int pageSize = query.PageSize > 0 ? query.PageSize : 1;
            int pageIndex = order > 0 ? (order - 1) / pageSize + 1 : 1;

            if (useCache)
                CacheManager.Add(key, pageIndex, PRIBENIXCacheManager.CachingExpirationType.SingleObject);

            return pageIndex;
        }

        /// <summary>
        /// 获取照片的 EXIF 中相册主人设置为显示的标签
        /// </summary>
        public static List<Tag> GetExifTags(int threadID)
        {
            List<Tag> tags = new List<Tag>();

            Photo photo = GetPhoto(threadID);
            if (photo == null)
                return tags;

            Metadata metadata = GalleryDataProvider.Instance().GetPhotoMetadata(threadID);
            PhotoSection section = PhotoSections.GetSection(photo.OwnerUserID);
            if (metadata == null || section == null)
                return tags;

            foreach (string property in section.DisplayExifProperties)
            {
                // Each entry has the form "<type name>:<tag number>", split on the last colon, so
                // "A.B:12" gives type "A.B" and tag 12. Entries without a colon or with a
                // non-numeric tag are skipped.
                int index = property.LastIndexOf(':');
                int tagType;
                if (index < 0 || !int.TryParse(property.Substring(index + 1), out tagType))
                    continue;

                // The type name is resolved inside the MiroVel.ImageMetadata assembly; a name that
                // cannot be resolved gives null and the entry is skipped.
                Type type = Type.GetType(property.Substring(0, index) + ", MiroVel.ImageMetadata");
                if (type == null)
                    continue;

                MiroVel.ImageMetadata.Directory directory = metadata.GetDirectory(type);
                // Only tags present in the photo's metadata are returned, in the order the owner
                // listed them.
                if (directory.GetObject(tagType) != null)
                    tags.Add(new Tag(tagType, directory));
            }

            return tags;
        }

        #endregion

        #region Ratings

        /// <summary>
        /// 给照片评分
        /// </summary>
        public static void Rate(Rating rating)
        {
            GalleryDataProvider.Instance().Rate(rating);

            ApplicationSupportEvents.Rate(rating, ApplicationIDs.Instance().Gallery());

            // Only this photo's rating list and its "Photo:{id}-" entries are dropped; cached
            // query lists and page indexes are left as they are.
            CacheManager.Remove(string.Format("PhotoRatings:{0}", rating.ItemID));
            CacheManager.RemoveItemsByStartsWith(string.Format("Photo:{0}-", rating.ItemID));
        }

        /// <summary>
        /// 获取照片的评分
        /// </summary>
        public static System.Collections.IList GetRatings(int threadID)
        {
            string key = string.Format("PhotoRatings:{0}", threadID);

            // Unlike GetPhoto there is no useCache switch: the list is always read through the
            // cache and stored on a miss.
            List<Rating> ratings = CacheManager.Get(key) as List<Rating>;
            if (ratings == null)
            {
                ratings = GalleryDataProvider.Instance().GetRatings(threadID);
                CacheManager.Add(key, ratings, PRIBENIXCacheManager.CachingExpirationType.SingleObject);
            }

            return ratings;
        }

        #endregion

        #region Essential/Sticky/Auditing/SiteCategory

        /// <summary>
        /// 按照片的 IsEssential 设置或取消精华
        /// </summary>
        public static void SetEssential(Photo photo)
        {
            // The single ID is wrapped in a list and the photo's current IsEssential is passed, so
            // the caller sets the flag on the object before calling.
            GalleryDataProvider.Instance().SetEssential(new List<int> { photo.ThreadID }, photo.IsEssential);

            PhotoEvents.AfterPhotoThreadSetEssential(photo, ObjectState.Update);

            ClearPhotoCache(photo);
        }

        /// <summary>
        /// 批量设置或取消精华
        /// </summary>
        public static void SetEssential(List<int> threadIDs, bool isEssential)
        {
            // Batch changes fire no PhotoEvents. Because the affected owners are not known here,
            // every key starting with "Photo" is dropped.
            GalleryDataProvider.Instance().SetEssential(threadIDs, isEssential);

            CacheManager.RemoveItemsByStartsWith("Photo");
        }

        /// <summary>
        /// 按照片的 SpecialOrder 置顶或取消置顶
        /// </summary>
        public static void SetTop(Photo photo)
        {
            // photo.SpecialOrder is passed as the sticky order, so the caller sets it on the
            // object before calling.
            GalleryDataProvider.Instance().SetSticky(new List<int> { photo.ThreadID }, photo.SpecialOrder);

            PhotoEvents.AfterPhotoThreadSetSticky(photo, ObjectState.Update);

            ClearPhotoCache(photo);
        }

        /// <summary>
        /// 批量置顶(specialOrder 为0时取消置顶)
        /// </summary>
        public static void SetSticky(List<int> threadIDs, int specialOrder)
        {
            GalleryDataProvider.Instance().SetSticky(threadIDs, specialOrder);

            CacheManager.RemoveItemsByStartsWith("Photo");
        }

        /// <summary>
        /// 批量更新审核状态
        /// </summary>
        public static void UpdateAuditingStatus(List<int> threadIDs, AuditingStatuses auditingStatus)
        {
            // Follows the same pattern as the other batch updates: one provider call, no events,
            // and a clear of the whole "Photo" prefix.
            GalleryDataProvider.Instance().UpdateThreadAuditingStatus(threadIDs, auditingStatus);

            CacheManager.RemoveItemsByStartsWith("Photo");
        }

        /// <summary>
        /// 批量设置站点分类
        /// </summary>
        public static void UpdatePhotosSiteCategory(List<int> threadIDs, int siteCategoryID)
        {
            GalleryDataProvider.Instance().UpdatePhotosSiteCategory(threadIDs, siteCategoryID);

            CacheManager.RemoveItemsByStartsWith("Photo");
        }

        /// <summary>
        /// 把一个站点分类的照片全部移到另一分类(合并分类时)
        /// </summary>
        public static void UpdatePhotoSiteCategories(int fromSiteCategoryID, int toSiteCategoryID)
        {
            // Every photo of the source category moves in one call, so the affected IDs are
            // unknown here and the whole "Photo" prefix is cleared.
            GalleryDataProvider.Instance().UpdatePhotoSiteCategories(fromSiteCategoryID, toSiteCategoryID);

            CacheManager.RemoveItemsByStartsWith("Photo");
        }

        #endregion

        #region Private

        /// <summary>
        /// 保存图片文件(取得宽高)与 EXIF, 再更新照片记录
        /// </summary>
        private static void SaveAttachmentAndMetadata(Photo photo, MemoryStream imageStream)
        {
            GalleryDataProvider service = GalleryDataProvider.Instance();

            Metadata metadata = null;
            // With a null stream, metadata stays null and the null stream is passed on to the
            // attachment manager.
            if (imageStream != null)
            {
                // Reading EXIF advances the stream. Resetting the position to 0 makes the
                // attachment get saved from the first byte instead of from wherever the reader
                // stopped.
                metadata = JpegMetadataReader.ReadMetadata(imageStream);
                imageStream.Position = 0;
            }

            // ThreadID 已有, 重新赋值以设置附件的 AssociateID
            photo.Attachment = photo.Attachment;
            // The watermark flag comes from the gallery's AttachmentSettings, where
            // EnableWatermark defaults to true.
            GalleryAttachmentManager.Instance().CreateAttachment(photo.Attachment, imageStream, GalleryConfiguration.Instance().AttachmentSettings.EnableWatermark);

            // The photo record is updated only after the attachment has been created, and then the
            // metadata, possibly null, is stored under the same ThreadID.
            service.UpdatePhoto(photo);
            service.UpdatePhotoMetadata(photo.ThreadID, metadata);
        }

        private static MemoryStream CopyToMemory(Stream contentStream)
        {
            // A null upload gives null, which SaveAttachmentAndMetadata treats as having no image.
            if (contentStream == null)
                return null;

            MemoryStream memoryStream = new MemoryStream();
            // A seekable source is rewound, so a stream already read elsewhere is copied whole; a
            // non-seekable source is copied from its current position.
            if (contentStream.CanSeek)
                contentStream.Position = 0;
            contentStream.CopyTo(memoryStream);
            // Rewound so that the first reader starts at byte 0.
            memoryStream.Position = 0;
            return memoryStream;
        }

        private static void ClearPhotoCache(Photo photo)
        {
            // The trailing "-" keeps photo 12 from matching keys of photo 123 ("Photo:123-...").
            CacheManager.RemoveItemsByStartsWith(string.Format("Photo:{0}-", photo.ThreadID));
            ClearPhotosCache(photo.OwnerUserID);
        }

        private static void ClearPhotosCache(int ownerUserID)
        {
            // Clearing is by prefix across all owners: every PhotoQuery result, every page index,
            // and every key starting with "PhotoSection", which covers the PhotoSectionQuery keys
            // ("PhotoSections::").
            CacheManager.RemoveItemsByStartsWith("Photos::");
            CacheManager.RemoveItemsByStartsWith("PhotoPageIndex:");
            CacheManager.RemoveItemsByStartsWith("PhotoSection");
        }

        #endregion
    }
}
