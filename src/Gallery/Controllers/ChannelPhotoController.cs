/*
 * Serves the gallery channel's pages and the partial blocks those pages load. Each listing fills a
 * query object (sort, order, page size, paging flag), passes it to a photo, gallery, tag,
 * recommendation or category service, and hands either the records or the whole paged set to a
 * view. The tag, category and ranking pages set titles and breadcrumbs and pass only their filters
 * through ViewData, while the matching Control_ actions run the queries with a page index. Rating
 * requests and the search form come last; the search POST redirects to the GET so the criteria
 * travel in the query string.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using DalroNia.Common;
using DalroNia.Common.Controllers;
using DalroNia.Utils;
using DalroNia.Web;

namespace DalroNia.Gallery.Controllers
{
    public class ChannelPhotoController : ChannelControllerBase
    {
        /// <summary>
        /// 图片首页
        /// </summary>
        public ActionResult Home()
        {
            this.SetPageTitle(ResourceManager.GetString("ChannelName_Gallery"));

            //推荐图片首页的图片
            RecommendedItemQuery query = new RecommendedItemQuery();
            // Recommendations are limited to the gallery application and taken oldest first. With
            // paging off, PageSize 9 is the only size limit given.
            query.ApplicationID = DalroNia.Configuration.ApplicationIDs.Instance().Gallery();
            query.PageSize = 9;
            query.EnablePaging = false;
            query.SortBy = RecommendeItemsSortBy.DateCreated;
            query.SortOrder = SortOrder.Ascending;

            PagingDataSet<RecommendedItem> data = RecommendedItems.GetRecommendedItems(query);

            IList<Photo> recommendPhotos = new List<Photo>();

            // Each recommendation is resolved to its photo by a separate lookup on ItemID. The
            // list keeps the recommendation order, and nine recommendations cost nine extra
            // fetches.
            foreach (RecommendedItem item in data.Records)
            {
                Photo photo = Photos.GetPhoto(item.ItemID);
                recommendPhotos.Add(photo);
            }

            // The view reads the photos from ViewData; no model is passed.
            ViewData["recommendPhotos"] = recommendPhotos;

            return View("Pages/Photos/Home.aspx");
        }

        /// <summary>
        /// 标签地图
        /// </summary>
        public ActionResult PhotoTagMap()
        {
            this.SetPageTitle(ResourceManager.GetString("ChannelName_Gallery"), Globals.SiteName, "标签地图");
            BreadCrumb.AddBreadCrumbItem(ResourceManager.GetString("ChannelName_Gallery"), DalroNia.Configuration.SiteUrls.Instance().ChannelPhotoHome());
            BreadCrumb.AddBreadCrumbItem("标签地图", string.Empty);


            // Up to 1000 tags, most used first, feed the tag map. The result set is passed as the
            // view model with an empty master name.
            DalroNia.Application.SiteTagQuery query = new DalroNia.Application.SiteTagQuery();
            query.EnablePaging = false;
            query.PageSize = 1000;
            query.SortBy = DalroNia.Application.SiteTagsSortBy.TotalUsed;
            query.SortOrder = SortOrder.Descending;

            var tagsPagingData = PhotoTagManager.Instance().GetSiteTags(query);
            return View("Pages/Photos/PhotoTagMap.aspx", string.Empty, tagsPagingData);
        }

        #region 按标签

        /// <summary>
        /// 根据标签查看图片
        /// </summary>
        public ActionResult ListPhotosByTag(string tagName)
        {

            // Angle brackets in the tag name become spaces, and their URL-encoded forms %3C and
            // %3E become HTML entities, before the name reaches the title, breadcrumb and
            // ViewData. For example, "a<b>" becomes "a b ". Control_ListPhotosByTag applies the
            // same replacement, so both actions treat a given raw tag the same way.
            if (!string.IsNullOrEmpty(tagName))
                tagName = tagName.Replace('<', ' ').Replace('>', ' ').Replace("%3C", "&lt;").Replace("%3E", "&gt;");


            this.SetPageTitle(ResourceManager.GetString("ChannelName_Gallery"), Globals.SiteName, string.Format("\"{0}\"标签下的图片", tagName));
            BreadCrumb.AddBreadCrumbItem(ResourceManager.GetString("ChannelName_Gallery"), DalroNia.Configuration.SiteUrls.Instance().ChannelPhotoHome());
            BreadCrumb.AddBreadCrumbItem("标签地图", Url.Action("PhotoTagMap", "ChannelPhoto"));
            BreadCrumb.AddBreadCrumbItem(string.Format("\"{0}\"标签下的图片", tagName), string.Empty);

            ViewData["tagName"] = tagName;

            // No photo query runs here; only the cleaned tag name is handed to the view.
            return View("Pages/Photos/ListPhotosByTag.aspx");
        }

        #endregion

        #region 按类别


        /// <summary>
        /// 根据类别查看图片
        /// </summary>
        public ActionResult ListPhotosByCategory(int? categoryID, PhotoSortBy? sortBy)
        {
            // The category-specific title is set only for a positive ID. Null, zero or negative
            // IDs keep the default title, and the raw ID and sort are still passed to the view.
            if (categoryID.HasValue && categoryID.Value > 0)
            {
                DalroNia.Application.SiteCategory siteCategory = DalroNia.Application.SiteCategories.Instance(DalroNia.Configuration.ApplicationIDs.Instance().Gallery()).Get(categoryID.Value);
                this.SetPageTitle(ResourceManager.GetString("ChannelName_Gallery"), Globals.SiteName, string.Format("\"{0}\"类别下的图片", siteCategory.CategoryName));
            }

            ViewData["categoryID"] = categoryID;
            ViewData["sortBy"] = sortBy;

            return View("Pages/Photos/ListPhotosByCategory.aspx");
        }
        #endregion


        #region 排行

        /// <summary>
        /// 图片排行
        /// </summary>
        public ActionResult GalleryRanks(SortGalleriesBy sortBy)
        {
            // No gallery query runs here. Only the breadcrumbs and the requested sort reach the
            // view; Control_GalleryRanks is the action that pages through ranked galleries.
            SetPageTitle(ResourceManager.GetString("ChannelName_Gallery"), "相册排行");
            BreadCrumb.AddBreadCrumbItem(ResourceManager.GetString("ChannelName_Gallery"), DalroNia.Configuration.SiteUrls.Instance().ChannelPhotoHome());
            BreadCrumb.AddBreadCrumbItem(string.Format("相册排行"), string.Empty);

            ViewData["sortBy"] = sortBy;

            return View("Pages/Photos/GalleryRanks.aspx");
        }
        #endregion

        #region 公共控件

        public ActionResult Control_ListStickyPhotosBlock(int pageSize)
        {
            PhotoQuery query = new PhotoQuery();
            query.SortBy = PhotoSortBy.LastModified;
            query.EnablePaging = false;
            query.PageSize = pageSize;
            // isShow reports whether the gallery application is enabled. The photo query still
            // runs either way, and the view receives just the Records, not the paging data.
            bool isShow = false;
            if (Applications.IsEnabled(DalroNia.Configuration.ApplicationIDs.Instance().Gallery()))
                isShow = true;

            ViewData["isShow"] = isShow;
            
            PagingDataSet<Photo> data = Photos.GetPhotos(query);

            return PartialView("Controls/Photos/ListStickyPhotosBlock.ascx", data.Records);
        }


        /// <summary>
        /// Lists active galleries in descending order of the caller's sort, capped at pageSize with
        /// paging off. The sort echoed to the view is read back from the query, which holds the
        /// same value.
        /// </summary>
        public ActionResult Control_ListGalleriesBlock(int pageSize, SortGalleriesBy sortBy, string controlTitle)
        {
            PhotoSectionQuery query = new PhotoSectionQuery();
            query.ActiveStatus = PhotoSectionActiveStatus.Actived;
            query.EnablePaging = false;
            query.PageSize = pageSize;
            query.SortBy = sortBy;
            query.SortOrder = SortOrder.Descending;

            PagingDataSet<PhotoSection> data = PhotoSections.GetSections(query);

            ViewData["sortBy"] = query.SortBy;
            ViewData["controlTitle"] = controlTitle;
            return PartialView("Controls/Photos/ListGalleriesBlock.ascx", data.Records);
        }

        /// <summary>
        /// Returns public photos only, with tags left out of the result. Unlike the gallery block,
        /// the whole paged set goes to the view, and pageSize is echoed so the view sees the size
        /// it asked for.
        /// </summary>
        public ActionResult Control_ListPhotosBlock(int pageSize, PhotoSortBy sortBy, string controlTitle)
        {

            PhotoQuery query = new PhotoQuery();
            query.IncludeTags = false;
            query.OnlyPublic = true;
            query.EnablePaging = false;
            query.PageSize = pageSize;
            query.SortBy = sortBy;
            query.SortOrder = SortOrder.Descending;
            var data = Photos.GetPhotos(query);

            ViewData["pageSize"] = pageSize;
            ViewData["sortBy"] = sortBy;
            ViewData["controlTitle"] = controlTitle;

            return PartialView("Controls/Photos/ListPhotosBlock.ascx", data);
        }

        #endregion

        #region 公共控件(Ajax)
        #region 按标签

        /// <summary>
        /// 列出站点标签
        /// </summary>
        public ActionResult Control_ListSiteTagsBlock(int pageSize, DalroNia.Application.SiteTagsSortBy sortBy, string controlTitle)
        {
            // Runs the same tag query as the tag map, but with the caller's sort and size.
            DalroNia.Application.SiteTagQuery query = new DalroNia.Application.SiteTagQuery();
            query.SortBy = sortBy;
            query.PageSize = pageSize;
            query.EnablePaging = false;
            query.SortOrder = SortOrder.Descending;
            var data = PhotoTagManager.Instance().GetSiteTags(query);
            ViewData["sortBy"] = sortBy;
            ViewData["controlTitle"] = controlTitle;
            return PartialView("Controls/Photos/ListSiteTagsBlock.ascx", data);
        }
        #endregion

        #region 按类别


        public ActionResult Control_ListSiteCategoriesBlock(int? categoryID)
        {
            // Root categories are always loaded. The second-level list and the selected IDs are
            // added only for a positive categoryID.
            List<DalroNia.Application.SiteCategory> fristCategories = DalroNia.Application.SiteCategories.Instance(DalroNia.Configuration.ApplicationIDs.Instance().Gallery()).GetRoots();

            if (categoryID.HasValue && categoryID.Value > 0)
            {
                DalroNia.Application.SiteCategory category = DalroNia.Application.SiteCategories.Instance(DalroNia.Configuration.ApplicationIDs.Instance().Gallery()).Get(categoryID.Value);
                List<DalroNia.Application.SiteCategory> secondCategories = null;

                // A category with a positive ParentID is treated as second level: its parent's
                // children are listed, and both the parent and the category itself are marked
                // selected. For example, ID 12 with ParentID 3 gives the children of 3,
                // fristCategoryID 3 and secondCategoryID 12.
                if (category.ParentID > 0)
                {
                    secondCategories = DalroNia.Application.SiteCategories.Instance(DalroNia.Configuration.ApplicationIDs.Instance().Gallery()).GetAllChilds(category.ParentID);
                    ViewData["fristCategoryID"] = category.ParentID;
                    ViewData["secondCategoryID"] = category.CategoryID;
                }
                else
                {
                    // A root category lists its own children and marks only itself, so
                    // secondCategoryID stays unset.
                    secondCategories = DalroNia.Application.SiteCategories.Instance(DalroNia.Configuration.ApplicationIDs.Instance().Gallery()).GetAllChilds(category.CategoryID);
                    ViewData["fristCategoryID"] = category.CategoryID;
                }


                ViewData["secondCategories"] = secondCategories;
            }

            ViewData["fristCategories"] = fristCategories;

            return PartialView("Controls/Photos/ListSiteCategoriesBlock.ascx");
        }


        #endregion

        /// <summary>
        /// 根据标签查看图片
        /// </summary>
        public ActionResult Control_ListPhotosByTag(string tagName, PhotoSortBy? sortBy, int? pageIndex)
        {
            if (!string.IsNullOrEmpty(tagName))
                tagName = tagName.Replace('<', ' ').Replace('>', ' ').Replace("%3C", "&lt;").Replace("%3E", "&gt;");


            PhotoQuery query = new PhotoQuery();
            query.TagName = tagName;
            query.IncludeTags = true;
            // A missing sort defaults to creation date, newest first, and a missing page index
            // defaults to 1, with 20 photos per page. Page 3 therefore asks for photos 41 to 60 in
            // that order.
            query.SortBy = sortBy.HasValue ? sortBy.Value : PhotoSortBy.DateCreated;
            query.SortOrder = SortOrder.Descending;
            query.EnablePaging = true;
            query.PageSize = 20;
            query.PageIndex = pageIndex.HasValue ? pageIndex.Value : 1;

            var photoPagingDataSet = Photos.GetPhotos(query);

            // The raw nullable sort is echoed, not the default, so the view sees null when no sort
            // was given.
            ViewData["sortBy"] = sortBy;
            ViewData["tagName"] = tagName;

            return PartialView("Controls/Photos/ListPhotosByTag.ascx", photoPagingDataSet);
        }

        /// <summary>
        /// 根据类别查看图片
        /// </summary>
        public ActionResult Control_ListPhotosByCategory(int? categoryID, PhotoSortBy? sortBy, int? pageIndex)
        {
            PhotoQuery query = new PhotoQuery();
            // Without a category ID, no category filter is set. A zero or negative ID, unlike in
            // ListPhotosByCategory, is still applied as the filter. Pages hold 40 photos.
            if (categoryID.HasValue) query.SiteCategoryID = categoryID.Value;
            query.SortBy = sortBy.HasValue ? sortBy.Value : PhotoSortBy.DateCreated;
            query.SortOrder = SortOrder.Descending;
            query.EnablePaging = true;
            query.PageIndex = pageIndex.HasValue ? pageIndex.Value : 1;
            query.PageSize = 40;

            var photoPagingDataSet = Photos.GetPhotos(query);

            ViewData["sortBy"] = sortBy;
            ViewData["categoryID"] = categoryID;

            return PartialView("Controls/Photos/ListPhotosByCategory.ascx", photoPagingDataSet);
        }
        #endregion


        #region 排行
        /// <summary>
        /// 获取相册排行
        /// </summary>
        public ActionResult Control_GalleryRanks(SortGalleriesBy? sortBy, int? pageIndex)
        {
            PhotoSectionQuery query = new PhotoSectionQuery();
            // Galleries are paged 28 at a time, active ones only, ranked by all-time view count
            // unless another sort is given. ViewData again receives the raw nullable sort.
            query.PageIndex = pageIndex.HasValue ? pageIndex.Value : 1;
            query.PageSize = 28;
            query.ActiveStatus = PhotoSectionActiveStatus.Actived;
            query.SortBy = sortBy.HasValue ? sortBy.Value : SortGalleriesBy.AlltimeViewTimes;
            query.SortOrder = SortOrder.Descending;
            query.EnablePaging = true;


            PagingDataSet<PhotoSection> data = PhotoSections.GetSections(query);

            ViewData["sortBy"] = sortBy;
            return PartialView("Controls/Photos/GalleryRanks.ascx", data);
        }
        #endregion

        /// <summary>
        /// 评分功能(记录评分)
        /// </summary>
        [HttpGet]
        public ActionResult Rate()
        {
            // Both parameters default to -1 so that they fail the positive checks below.
            int itemID = Request.QueryString.GetInt("itemID", -1);
            int value = Request.QueryString.GetInt("value", -1);
            ContentResult result = new ContentResult();
            result.ContentType = "text/html";

            // The authentication check comes first, so an anonymous request gets the login prompt
            // whatever its parameters. A signed-in request with itemID=15 and value=4 records a
            // rating of 4 for item 15 under the user's ID and display name. With value=0 it gets
            // the bad-parameter message instead. Every reply is a short text in a text/html
            // content result.
            if (!HttpContext.User.Identity.IsAuthenticated) { result.Content = "请先登录"; }
            else if (CurrentUser != null && !CurrentUser.IsAnonymous && itemID > 0 && value > 0)
            {
                DalroNia.Application.Rating rating = new DalroNia.Application.Rating();
                rating.UserID = CurrentUser.UserID;
                rating.Author = CurrentUser.DisplayName;
                rating.ItemID = itemID;
                rating.Rate = value;
                Photos.Rate(rating);
                result.Content = "感谢您的评价";
            }
            else
            {
                result.Content = "参数不正确";
            }
            return result;
        }

        #region 发表图片弹出框页面

        public ActionResult UserContentSelector_ListPhotos(int? categoryID)
        {

            // An anonymous or missing user gets an empty list instead of a query. For a missing
            // user, the category lookup uses user ID 0.
            List<Photo> photos = null;
            User currentUser = Globals.GetCurrentUser();


            if (currentUser != null && !currentUser.IsAnonymous)
            {
                // Fetches up to 500 of the user's public photos, newest first; a positive
                // categoryID narrows them to that user category.
                PhotoQuery query = new PhotoQuery();
                query.OwnerUserID = currentUser.UserID;
                query.OnlyPublic = true;
                query.SortBy = PhotoSortBy.DateCreated;
                query.SortOrder = SortOrder.Descending;
                query.EnablePaging = false;
                query.PageSize = 500;

                if (categoryID.HasValue && categoryID.Value > 0) query.UserCategoryID = categoryID.Value;

                var photoPagingDataSet = Photos.GetPhotos(query);

                photos = new List<Photo>(photoPagingDataSet.Records);
            }
            else
            {
                photos = new List<Photo>();
            }

            var userCategories = PhotoCategoryManager.Instance().GetUserCategories(currentUser == null ? 0 : currentUser.UserID);

            ViewData["userCategories"] = userCategories;

            return PartialView("Controls/Common/UserContentSelector_ListPhotos.ascx", photos);
        }
        #endregion


        #region 搜索

        /// <summary>
        /// 搜索页
        /// </summary>
        [HttpGet]
        public ActionResult Search(int? pageIndex)
        {
            this.SetPageTitle("图片搜索");
            PhotoFullTextQuery query = new PhotoFullTextQuery();
            // Query fields are filled from the request's query string, which is how the POST
            // redirect below hands over the keyword and scope. A route page index then overrides
            // the default page, with 10 results per page.
            query.ConvertFromQueryString(Request);
            query.PageSize = 10;
            if (pageIndex.HasValue) query.PageIndex = pageIndex.Value;

            SearchResultDataSet<Photo> searchResult = null;

            // An invalid query skips the search, and the view gets a null model. The query itself
            // is always passed back for redisplay.
            if (query.IsValid())
            {
                searchResult = DalroNia.LuceneSearch.PhotoSearch.Search(query);
            }
            ViewData["Query"] = query;
            return View("Pages/Photos/Search.aspx", searchResult);
        }

        /// <summary>
        /// Turns the posted form into a GET redirect. The keyword is always carried, and the user
        /// scope only when it is a positive ID. For example, SearchScopeUserID=7 adds the route
        /// value "7", while a missing field reads as -1 and is dropped.
        /// </summary>
        [HttpPost]
        public ActionResult Search()
        {
            System.Web.Routing.RouteValueDictionary routeValues = new System.Web.Routing.RouteValueDictionary();
            routeValues["Keyword"] = Request.Form.GetString("Keyword", string.Empty);

            int userID = Request.Form.GetInt("SearchScopeUserID", -1);

            if (userID > 0)
                routeValues["SearchScopeUserID"] = userID.ToString();

            return RedirectToAction("Search", routeValues);
        }
        #endregion
    }
}
