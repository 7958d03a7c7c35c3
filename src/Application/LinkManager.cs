/*
 * Base class for managing links and link categories. Subclasses supply the data provider, a
 * cache-key prefix and the image directory for an owner. Reads are cache-aside: look up a key
 * built from the prefix, and on a miss load from the provider and cache the result. Image links
 * have their upload resized and stored as a file named after the LinkID. Each write then removes
 * the single-item key and any owner list keys that start with that owner's prefix.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Web;

using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Caching;
namespace DalroNia.Application
{
    public abstract class LinkManager
    {
        protected static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().ApplicationService());

        /// <summary>
        /// 对应数据库Provider
        /// </summary>
        public abstract LinkDataProvider DataProvider { get; }

        /// <summary>
        /// Link的Cache前缀
        /// </summary>
        public abstract string CacheKeyPrefix { get;  }

        /// <summary>
        /// 创建文件存储路径
        /// </summary>
        protected abstract string MakeDirectory(int ownerID);

        /// <summary>
        /// Create a new link.
        /// </summary>
        /// <param name="link">The link need to be created.</param>
        public virtual void CreateLink(Link link, HttpPostedFileBase httpPostedFile)
        {
            // The record is saved first because the LinkID it gets is needed for the image file
            // name.
            DataProvider.CreateUpdateLink(link, DataProviderAction.Create);

            if (link.LinkType == LinkTypes.Image && link.LinkID > 0)
            {
                // Without a non-empty upload, the link is kept with no image.
                if (httpPostedFile != null && httpPostedFile.InputStream != null && httpPostedFile.InputStream.Length > 0L)
                {
                    PRIBENIXConfig config = PRIBENIXConfig.Instance();

                    ImageFormat imageFormat = ImageFormat.Jpeg;

                    SiteSettings ss = SiteSettingsManager.GetSiteSettings();
                    ImageSettings imageSettings = new ImageSettings(ss.LinkImageMaxWidth, ss.LinkImageMaxHeight, true);

                    imageSettings.EnabledCrop = true;

                    string extension = Globals.GetExtension(httpPostedFile.FileName);
                    // HandleImage overwrites extension with its own value, so the stored name
                    // follows the processed image. For example, link 42 becomes "42.jpg" if it
                    // reports jpg.
                    MemoryStream resizeImageStream = ImageUtils.HandleImage(httpPostedFile.InputStream, imageSettings, out extension);

                    string imageFileName = String.Format("{0}.{1}", link.LinkID, extension);

                    FileStorageProvider.Instance().AddUpdateFile(MakeDirectory(link.OwnerID), imageFileName, resizeImageStream);

                    link.ImageUrl = imageFileName;
                    // A second save stores ImageUrl. The file argument is null so the image is not
                    // processed again.
                    UpdateLink(link, null);
                    httpPostedFile.InputStream.Close();
                }
            }

            RemoveLinksCache(link.OwnerID, link.LinkID);
        }

        public virtual void UpdateLink(Link link, HttpPostedFileBase httpPostedFile)
        {
            //对文件进行处理
            if (link.LinkType == LinkTypes.Image && httpPostedFile != null && httpPostedFile.InputStream != null && httpPostedFile.InputStream.Length > 0L)
            {
                PRIBENIXConfig config = PRIBENIXConfig.Instance();

                ImageFormat imageFormat = ImageFormat.Jpeg;

                SiteSettings ss = SiteSettingsManager.GetSiteSettings();
                ImageSettings imageSettings = new ImageSettings(ss.LinkImageMaxWidth, ss.LinkImageMaxHeight, true);

                imageSettings.EnabledCrop = true;

                string extension = Globals.GetExtension(httpPostedFile.FileName);

                MemoryStream resizeImageStream = ImageUtils.HandleImage(httpPostedFile.InputStream, imageSettings, out extension);

                string imageFileName = String.Format("{0}.{1}", link.LinkID, extension);

                FileStorageProvider.Instance().AddUpdateFile(MakeDirectory(link.OwnerID), imageFileName, resizeImageStream);

                link.ImageUrl = imageFileName;
            }
            DataProvider.CreateUpdateLink(link, DataProviderAction.Update);

            RemoveLinksCache(link.OwnerID, link.LinkID);
        }

        public virtual void DeleteLinks(List<int> linkIDs)
        {
            // -1 means no link was found. After the loop, only the owner of the last link found
            // has its list keys cleared, once.
            int ownerID = -1;

            Link link = null;
            foreach (int linkID in linkIDs)
            {
                link = GetLink(linkID);

                if (link != null)
                {
                    DataProvider.DeleteLink(linkID);

                    ownerID = link.OwnerID;

                    DeleteLinkImage(link);

                    // An owner of -1 skips the list clearing here, so only the single link's key
                    // is removed on each pass.
                    RemoveLinksCache(-1, link.LinkID);
                }
            }

            if (ownerID >= 0)
            {
                RemoveLinksCache(ownerID, -1);
            }
        }

        public virtual void DeleteLinksByCategoryID(int categoryID)
        {
            var category = GetLinkCategory(categoryID);

            if (category != null)
            {
                LinkQuery query = new LinkQuery();
                query.CategoryID = categoryID;

                // Image files are deleted before the rows, because the query reads those rows to
                // find them.
                List<Link> links = GetLinks(query);
                foreach (Link link in links)
                {
                    DeleteLinkImage(link);
                }

                DataProvider.DeleteLinksByCategoryID(categoryID);

                RemoveLinksCache(category.OwnerID, -1);
            }
        }

        protected virtual void DeleteLinkImage(Link link)
        {
            if (link != null)
            {
                if (link.LinkType == LinkTypes.Image)
                {
                    if (!String.IsNullOrEmpty(link.ImageUrl))
                    {
                        // The name is rebuilt from the LinkID and the extension of ImageUrl, the
                        // same naming used when the image was saved.
                        string fileName = String.Format("{0}.{1}", link.LinkID, Globals.GetExtension(link.ImageUrl));
                        FileStorageProvider.Instance().Delete(MakeDirectory(link.OwnerID), fileName);
                    }
                }
            }
        }

        public virtual Link GetLink(int linkID)
        {
            string key = String.Format("{0}_Link:{1}", CacheKeyPrefix, linkID);

            Link link = CacheManager.Get(key) as Link;
            if (link == null)
            {
                link = DataProvider.GetLink(linkID);

                // A missing link is returned as null and is not cached.
                if (link == null)
                    return null;

                if (link.LinkType == LinkTypes.Image)
                {
                    if (!String.IsNullOrEmpty(link.ImageUrl))
                    {
                        // The full URL is built from the owner's directory at load time and cached
                        // together with the link.
                        link.FullImageUrl = MakeDirectory(link.OwnerID) + "/" + link.ImageUrl;
                    }
                }

                CacheManager.Add(key, link, PRIBENIXCacheManager.CachingExpirationType.UsualSingleObject);
            }

            return link;
        }

        public virtual List<Link> GetLinks(LinkQuery query)
        {
            // The query's own CacheKey sits under the manager's prefix, so site and user links
            // never share an entry.
            string key = String.Format("{0}_{1}", CacheKeyPrefix, query.CacheKey);

            var links = CacheManager.Get(key) as List<Link>;
            if (links == null)
            {
                links = DataProvider.GetLinks(query);

                foreach (Link link in links)
                {
                    if (link.LinkType == LinkTypes.Image)
                    {
                        if (!String.IsNullOrEmpty(link.ImageUrl))
                        {
                            link.FullImageUrl = MakeDirectory(link.OwnerID) + "/" + link.ImageUrl;
                        }
                    }
                }

                CacheManager.Add(key, links, PRIBENIXCacheManager.CachingExpirationType.UsualObjectCollection);
            }

            return links;
        }

        public virtual void CreateUserLinkCategory(LinkCategory category)
        {
            DataProvider.CreateUpdateLinkCategory(category, DataProviderAction.Create);
            RemoveCategoriesCache(category.OwnerID, -1);
        }

        public virtual void UpdateCategory(LinkCategory category)
        {
            DataProvider.CreateUpdateLinkCategory(category, DataProviderAction.Update);

            CacheManager.Remove(String.Format("{0}_LinkCategory:{1}", CacheKeyPrefix, category.CategoryID));
            RemoveCategoriesCache(category.OwnerID, category.CategoryID);
        }

        public virtual void DeleteCategories(List<int> categoryIDs)
        {
            int ownerID = -1;

            LinkCategory category = null;

            foreach (int categoryID in categoryIDs)
            {
                category = DataProvider.GetLinkCategory(categoryID);

                if (category != null)
                {
                    DataProvider.DeleteLinkCategory(categoryID);

                    // The owner is -1 here, so only this category's single key is removed. The
                    // owner's lists are cleared once after the loop, for the owner of the last
                    // category found.
                    RemoveCategoriesCache(-1, category.CategoryID);

                    ownerID = category.OwnerID;
                } 
            }

            if (ownerID >= 0)
            {
                RemoveCategoriesCache(ownerID, -1);
            }
        }

        public virtual LinkCategory GetLinkCategory(int categoryID)
        {
            string key = String.Format("{0}_LinkCategory:{1}", CacheKeyPrefix, categoryID);

            LinkCategory category = CacheManager.Get(key) as LinkCategory;

            if (category == null)
            {
                category = DataProvider.GetLinkCategory(categoryID);

                CacheManager.Add(key, category, PRIBENIXCacheManager.CachingExpirationType.UsualSingleObject);
            }

            return category;
        }

        public virtual List<LinkCategory> GetAllLinkCategories()
        {
            // Returns the categories stored under owner ID 0.
            return GetLinkCategoriesByOwnerID(0);
        }

        public virtual List<LinkCategory> GetLinkCategoriesByOwnerID(int ownerID)
        {
            string key = String.Format("{0}_LinkCategories::OwnerID:{1}", CacheKeyPrefix, ownerID);

            List<LinkCategory> categories = CacheManager.Get(key) as List<LinkCategory>;

            if (categories == null)
            {
                categories = DataProvider.GetLinkCategories(ownerID);

                CacheManager.Add(key, categories, PRIBENIXCacheManager.CachingExpirationType.UsualObjectCollection);
            }

            return categories;
        }

        private void RemoveLinksCache(int ownerID, int linkID)
        {
            // Either argument can be skipped: a linkID of 0 or less leaves single keys alone, and
            // a negative ownerID leaves the lists alone. Owner 0 is still cleared.
            if (linkID > 0) CacheManager.Remove(String.Format("{0}_Link:{1}", CacheKeyPrefix, linkID));
            if(ownerID >= 0)  CacheManager.RemoveItemsByStartsWith(String.Format("{0}_Links::OwnerID:{1}",  CacheKeyPrefix, ownerID));
        }

        private void  RemoveCategoriesCache(int ownerID, int categoryID)
        {
            if(categoryID > 0 ) CacheManager.Remove(String.Format("{0}_LinkCategory:{1}", CacheKeyPrefix, categoryID));
            // Uses the same skip rules as RemoveLinksCache, applied to category keys.
            if(ownerID >= 0 ) CacheManager.RemoveItemsByStartsWith(String.Format("{0}_LinkCategories::OwnerID:{1}", CacheKeyPrefix, ownerID));
        }
    }
}
