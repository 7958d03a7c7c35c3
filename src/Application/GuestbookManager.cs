/*
 * Carries out post and guestbook operations for one application, putting a cache in front of a
 * data provider and raising change events around writes. Subclasses supply the provider and the
 * application ID, which prefixes every cache key and travels in each event's arguments. Reads look
 * in the cache first and fill it on a miss. Writes go to the provider and then clear the
 * single-post entry and the cached lists whose keys start with the guestbook's prefix, so later
 * reads reload from storage.
 */
using System.Collections.Generic;
namespace DalroNia.Application {
    public abstract class GuestbookManager {
        /// <summary>
        /// The auditing status is set first so that both the before-change handlers and the stored
        /// row see it. It is Pending when this user's posts need auditing at the essential-item
        /// degree, and Normal otherwise.
        /// </summary>
        public virtual void Create(GuestbookPost post) {
            if(Common.Auditings.NeedAuditing(post.UserID, Configuration.AuditingItemKeys.Instance().GuestbookPost(), Common.AuditingStrictDegrees.EssentialItemAuditing))
                post.AuditingStatus = Common.AuditingStatuses.Pending;
            else
                post.AuditingStatus = Common.AuditingStatuses.Normal;

            ApplicationSupportEvents.BeforeGuestbookPostChange(post, new Common.GlobalEventArgs(Common.ObjectState.Create, ApplicationID));

            // A reply inherits its ancestry. For a parent at Depth 2 whose ParentIDList is L, a
            // post with ParentID 42 gets Depth 3 and ParentIDList L + ",0000000042". Padding gives
            // every ancestor ID the same ten-digit width. If the parent is not found, Depth and
            // ParentIDList keep the values the caller set.
            if(post.ParentID > 0) {
                var parent = GetGuestbookPost(post.ParentID);
                if(parent != null) {
                    post.Depth = parent.Depth + 1;
                    post.ParentIDList = parent.ParentIDList + "," + post.ParentID.ToString().PadLeft(10, '0');
                }
            }

            DataProvider.CreateGuestbookPost(post);

            ApplicationSupportEvents.AfterGuestbookPostChange(post, new Common.GlobalEventArgs(Common.ObjectState.Create, ApplicationID));

            // Removes every cached list for this guestbook, because any of them may now need to
            // include the new post.
            CacheManager.RemoveItemsByStartsWith(string.Format("{0}_GuestbookPosts::GuestBookID:{1}", ApplicationID, post.GuestbookID));
        }
        /// <summary>
        /// Only the post IDs reach the provider. guestBookID is used just to choose which cached
        /// lists to clear, so it must be the guestbook the posts belong to.
        /// </summary>
        public virtual void UpdateApproveStatus(int guestBookID, List<int> postIDs, bool isApproved) {
            DataProvider.UpdatePostApprovalStatus(postIDs, isApproved);
            CacheManager.RemoveItemsByStartsWith(string.Format("{0}_GuestbookPosts::GuestBookID:{1}", ApplicationID, guestBookID));

            foreach(int postID in postIDs) {
                CacheManager.Remove(string.Format("{0}_GuestbookPost:{1}", ApplicationID, postID));
            }
        }
        public virtual void UpdatePostAuditingStatus(List<int> postIDs, Common.AuditingStatuses auditingStatus) {
            DataProvider.UpdatePostAuditingStatus(postIDs, auditingStatus);
            CacheManager.RemoveItemsByStartsWith(string.Format("{0}_GuestbookPosts::GuestBookID:{1}", ApplicationID, -1));

            foreach(int postID in postIDs) {
                CacheManager.Remove(string.Format("{0}_GuestbookPost:{1}", ApplicationID, postID));
            }
        }
        /// <summary>
        /// Loads the post first, through the cache, so the events receive the full object and its
        /// GuestbookID is known for clearing lists. An unknown ID does nothing at all.
        /// </summary>
        public virtual void Delete(int postID) {
            var post = GetGuestbookPost(postID);
            if(post != null) {
                ApplicationSupportEvents.BeforeGuestbookPostChange(post, new Common.GlobalEventArgs(Common.ObjectState.Delete, ApplicationID));

                DataProvider.DeleteGuestbookPost(postID);

                ApplicationSupportEvents.AfterGuestbookPostChange(post, new Common.GlobalEventArgs(Common.ObjectState.Delete, ApplicationID));

                CacheManager.RemoveItemsByStartsWith(string.Format("{0}_GuestbookPosts::GuestBookID:{1}", ApplicationID, post.GuestbookID));
                CacheManager.Remove(string.Format("{0}_GuestbookPost:{1}", ApplicationID, postID));
            }
        }
        /// <summary>
        /// Every ID in postIDs is sent to the provider, but events fire and single-post entries are
        /// cleared only for posts that could be loaded. All before-change events run before the
        /// delete, and all after-change events run after it.
        /// </summary>
        public virtual void Delete(int guestBookID, List<int> postIDs) {
            var posts = new List<GuestbookPost>();

            GuestbookPost post;
            foreach(int postID in postIDs) {
                post = GetGuestbookPost(postID);
                if(post != null) {
                    posts.Add(post);
                    ApplicationSupportEvents.BeforeGuestbookPostChange(post, new Common.GlobalEventArgs(Common.ObjectState.Delete, ApplicationID));
                }
            }
            
            DataProvider.DeleteGuestbookPost(postIDs);

            foreach(var p in posts) {
                post = p;
                CacheManager.Remove(string.Format("{0}_GuestbookPost:{1}", ApplicationID, post.PostID));
                ApplicationSupportEvents.AfterGuestbookPostChange(post, new Common.GlobalEventArgs(Common.ObjectState.Delete, ApplicationID));
            }

            // Lists are cleared for the guestBookID argument, not for each post's own guestbook.
            CacheManager.RemoveItemsByStartsWith(string.Format("{0}_GuestbookPosts::GuestBookID:{1}", ApplicationID, guestBookID));
        }
        /// <summary>
        /// Passes the age threshold to the provider and returns the number of rows it reports.
        /// </summary>
        public virtual int BatchDeleteGuestbookPosts(int beforeDays) {
            int rows = DataProvider.BatchDeleteGuestbookPosts(beforeDays);
            return rows;
        }
        public virtual GuestbookPost GetGuestbookPost(int postID) {
            return GetGuestbookPost(postID, true);
        }
        /// <summary>
        /// With useCache false, the cache is neither read nor written, so the post always comes
        /// from the provider. Otherwise a miss is loaded and then stored with the UserObject
        /// expiration.
        /// </summary>
        public virtual GuestbookPost GetGuestbookPost(int postID, bool useCache) {
            string cacheKey = string.Format("{0}_GuestbookPost:{1}", ApplicationID, postID);

            GuestbookPost post = null;
            if(useCache)
                post = CacheManager.Get(cacheKey) as GuestbookPost;

            if(post == null) {
                post = DataProvider.GetGuestbookPost(postID);

                if(useCache)
                    CacheManager.Add(cacheKey, post, Caching.PRIBENIXCacheManager.CachingExpirationType.UserObject);
            }

            return post;
        }
        public virtual Common.PagingDataSet<GuestbookPost> GetGuestbookPosts(GuestbookPostQuery query) {
            return GetGuestbookPosts(query, true);
        }
        public virtual Common.PagingDataSet<GuestbookPost> GetGuestbookPosts(GuestbookPostQuery query, bool useCache) {
            // The query supplies its own key, prefixed here with the application ID. The write
            // methods clear such an entry only when that key begins with
            // GuestbookPosts::GuestBookID: followed by the guestbook ID.
            string cacheKey = string.Format("{0}_{1}", ApplicationID, query.CacheKey);

            Common.PagingDataSet<GuestbookPost> posts = null;
            if(useCache)
                posts = CacheManager.Get(cacheKey) as Common.PagingDataSet<GuestbookPost>;

            if(posts == null) {
                posts = DataProvider.GetGuestbookPosts(query);

                if(useCache)
                    CacheManager.Add(cacheKey, posts, Caching.PRIBENIXCacheManager.CachingExpirationType.LowFrequency);
            }

            return posts;
        }
        /// <summary>
        /// Only the single guestbook entry is removed; cached post lists are not touched.
        /// </summary>
        public virtual void UpdateGuestBook(Guestbook guestbook) {
            DataProvider.CreateUpdateGuestbook(guestbook, Common.DataProviderAction.Update);

            CacheManager.Remove(string.Format("{0}_GuestBook:{1}", ApplicationID, guestbook.GuestbookID));
        }
        public virtual Guestbook GetGuestbook(int guestbookID) {
            return GetGuestbook(guestbookID, true);
        }
        public virtual Guestbook GetGuestbook(int guestbookID, bool useCache) {

            string cacheKey = string.Format("{0}_GuestBook:{1}", ApplicationID, guestbookID);

            Guestbook guestbook = null;
            if(useCache)
                guestbook = CacheManager.Get(cacheKey) as Guestbook;

            if(guestbook == null) {
                guestbook = DataProvider.GetGuestbook(guestbookID);

                if(useCache)
                    CacheManager.Add(cacheKey, guestbook, Caching.PRIBENIXCacheManager.CachingExpirationType.RelativeTime);
            }

            return guestbook;
        }
        public abstract GuestbookDataProvider DataProvider { get; }
        public abstract int ApplicationID { get; }

        /// <summary>
        /// Static, so one cache instance is shared by all manager subclasses. The ApplicationID
        /// prefix in each key keeps their entries apart.
        /// </summary>
        protected static readonly Caching.PRIBENIXCacheManager CacheManager
            = Caching.PRIBENIXCacheManagerFactory.GetCacheManager(Configuration.CacheManagerNames.Instance().ApplicationService());
    }
}
