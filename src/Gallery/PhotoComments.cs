/*
 * Static service for photo comments that sits between callers, the gallery data provider and the
 * gallery cache. Writes go to the data provider and then remove cached comment lists by key
 * prefix. Reads try the cache first, fall back to the provider, and store what it returns.
 * Creating a comment also sets its auditing status and raises events before and after the insert.
 */
using System;
using System.Collections.Generic;

using DalroNia.Caching;

using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Gallery
{
    public static class PhotoComments
    {
        /// <summary>
        /// This is the Gallery cache manager, the same one PhotoSections uses.
        /// </summary>
        private static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().Gallery()); 

        public static PhotoComment CreateComment(PhotoComment comment)
        {
            // The photo is loaded only so that its OwnerUserID can be used to clear the right
            // cached lists after the insert.
            Photo photo = Photos.GetPhoto(comment.ThreadID, true, false, true);

            // Comments from users who need auditing wait for approval; all others are approved at
            // once.
            if (Auditings.NeedAuditing(comment.UserID, AuditingItemKeys.PhotoComment, AuditingStrictDegrees.Normal))
                comment.AuditingStatus = AuditingStatuses.Wait;
            else
                comment.AuditingStatus = AuditingStatuses.Approved;

            PhotoEvents.BeforePhotoPostChange(comment, ObjectState.New);

            GalleryDataProvider service = GalleryDataProvider.Instance();
            service.CreateComment(comment);

            PhotoEvents.AfterPhotoPostChange(comment, ObjectState.New);

            ClearCommentsCache(photo.OwnerUserID);

            return comment;
        }

        public static void ApproveComment(int ownerUserID, int postID, bool isApproved, bool isClearCache)
        {
            GalleryDataProvider service = GalleryDataProvider.Instance();
            service.ApproveComment(postID, isApproved);

            // Passing false lets batch callers clear the cache once after their loop instead of
            // once per comment.
            if (isClearCache)
            {
                ClearCommentsCache(ownerUserID);
                ClearCommentsCache(-1);
            }
        }

        /// <summary>
        /// Each comment is approved without clearing the cache, and one clearance follows at the
        /// end. The overload below passes -1, which clears only the lists stored under owner -1.
        /// </summary>
        public static void ApproveComments(int ownerUserID, int[] postIDs, bool isApproved)
        {
            foreach (int id in postIDs)
            {
                ApproveComment(ownerUserID, id, isApproved, false);
            }

            ClearCommentsCache(ownerUserID);
        }

        public static void ApproveComments(int[] postIDs, bool isApproved)
        {
            ApproveComments(-1, postIDs, isApproved);
        }

        /// <summary>
        /// No owner is known here, so only the lists stored under owner -1 are cleared.
        /// </summary>
        public static void UpdateAuditingStatus(List<int> postIDs, AuditingStatuses auditingStatus)
        {
            GalleryDataProvider service = GalleryDataProvider.Instance();
            service.UpdateCommentAuditingStatus(postIDs, auditingStatus);

            ClearCommentsCache(-1);
        }

        public static void DeleteComment(int ownerUserID, int postID, bool isClearCache)
        {
            GalleryDataProvider service = GalleryDataProvider.Instance();
            service.DeleteComment(postID);

            if (isClearCache)
            {
                ClearCommentsCache(ownerUserID);
                ClearCommentsCache(-1);
            }
        }

        public static void DeleteComment(int postID)
        {
            DeleteComment(-1, postID, true);
        }

        public static void DeleteComments(int ownerUserID, int[] postIDs)
        {
            foreach (int id in postIDs)
            {
                DeleteComment(ownerUserID, id, false);
            }

            ClearCommentsCache(ownerUserID);
        }

        public static PhotoComment GetComment(int postID, bool isApprovedFilter)
        {
            return GetComment(postID, isApprovedFilter, true);
        }

        /// <summary>
        /// The key combines the post ID and the filter, for example PhotoComment:P15-IATrue. With
        /// useCache false the cache is neither read nor written.
        /// </summary>
        public static PhotoComment GetComment(int postID, bool isApprovedFilter, bool useCache)
        {
            string key = string.Format("PhotoComment:P{0}-IA{1}", postID, isApprovedFilter);

            PhotoComment data = null;

            if (useCache)
                data = CacheManager.Get(key) as PhotoComment;

            if (data == null)
            {
                GalleryDataProvider service = GalleryDataProvider.Instance();
                data = service.GetComment(postID, isApprovedFilter);

                if (useCache)
                    CacheManager.Add(key, data, PRIBENIXCacheManager.CachingExpirationType.SingleObject);
            }

            return data;
        }

        /// <summary>
        /// Returns every comment on the photo in one unpaged set, newest first. It never returns
        /// null: a missing or empty result becomes an empty list.
        /// </summary>
        public static IList<PhotoComment> GetComments(Photo photo, bool allowUnapproved)
        {
            PhotoCommentQuery query = new PhotoCommentQuery();
            query.PageSize = int.MaxValue;

            if (allowUnapproved == true)
                query.ApproveStatus = null;

            query.EnablePaging = false;
            query.OwnerUserID = photo.OwnerUserID;
            query.ThreadID = photo.ThreadID;
            query.SortBy = GalleryCommentsSortBy.PostDate;
            query.SortOrder = SortOrder.Descending;

            PagingDataSet<PhotoComment> data = GetComments(query);

            if (data == null || data.Records.Count <= 0)
                return new List<PhotoComment>();
            else
                return data.Records;
        }

        public static PagingDataSet<PhotoComment> GetComments(PhotoCommentQuery query)
        {
            return GetComments(query, true);
        }

        public static PagingDataSet<PhotoComment> GetComments(PhotoCommentQuery query, bool useCache)
        {
            // The write methods drop only keys that start with PhotoComments::OwnerUserID:
            // followed by an owner ID, so only query keys in that form are cleared by them.
            string key = query.CacheKey;

            PagingDataSet<PhotoComment> data = null;

            if (useCache)
                data = CacheManager.Get(key) as PagingDataSet<PhotoComment>;

            if (data == null)
            {
                GalleryDataProvider service = GalleryDataProvider.Instance();
                data = service.GetComments(query);

                if (useCache)
                    CacheManager.Add(key, data, PRIBENIXCacheManager.CachingExpirationType.UsualObjectCollection);
            }

            return data;
        }

        /// <summary>
        /// Clears both the given owner's lists and the lists stored under owner -1. Matching is by
        /// prefix, so owner 42 also clears keys for owner 420.
        /// </summary>
        private static void ClearCommentsCache(int ownerUserID)
        {
            CacheManager.RemoveItemsByStartsWith(string.Format("PhotoComments::OwnerUserID:{0}", ownerUserID));
            CacheManager.RemoveItemsByStartsWith(string.Format("PhotoComments::OwnerUserID:{0}", -1));
        }
    }
}
