/*
 * Serves a user's personal photo gallery as an ASP.NET MVC controller. It covers public pages and
 * partial controls that list, show and slide-show photos, owner-only editing and upload, comments
 * with moderation, albums (user categories), user tags, club recommendations and two static HTML
 * helpers. Most actions resolve the gallery owner from the route's userDomainName and test whether
 * the viewer is that owner or a content administrator. They then build a PhotoQuery or similar
 * query object and hand the results to a view or partial view through ViewData. Write actions
 * report back through TempData, with StatusMessageType 1 for success and -1 for failure and
 * optionally StatusMessageContent. They then either redirect or call another action directly, so
 * its partial view becomes the response. Page actions call the overridden SetPageTitle, which adds
 * the gallery section name and owner display name to the browser title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.Mvc;
using System.Web.Routing;
using System.Collections;
using System.Text;
using System.Web.Security;
using MiroVel.ImageMetadata;
 
using DalroNia.ApplicationSupport;
using DalroNia.Club;
using DalroNia.Common;
using DalroNia.Common.Controllers;
using DalroNia.Utils;
using DalroNia.Configuration;
using DalroNia.Utils;
using DalroNia.Web;

using HtmlUtils = DalroNia.Utils.HtmlUtils;
using DalroNia.Application;

namespace DalroNia.Gallery.Controllers
{
    /// <summary>
    /// Gallery actions scoped to one user domain; the owner-or-administrator test and
    /// ValidateItemOwner calls used throughout come from the user-domain base controller, and the
    /// attributes on each action decide verb and whether ownership is required before the body
    /// runs.
    /// </summary>
    public class PhotoController : UserDomainControllerBase
    {
        /// <summary>
        /// The single "top" level used when pinning a photo; SetTop writes it to SpecialOrder and
        /// ShowPhoto passes it to the view as topSpecialOrder, so both sides compare against the
        /// same value of 1. It is never reassigned in this controller.
        /// </summary>
        private int setSpecialOrder = 1;

        /// <summary>
        /// Gallery landing page; only sets the page title and header link, the listing itself is
        /// produced by the partial actions further down.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = false), AcceptVerbs(HttpVerbs.Get),
        UserVisitAndUserDomainHitTimeAttribute]
        public ActionResult Home(string userDomainName, int? pageIndex)
        {
            // Empty text selects the shorter title format in the SetPageTitle override: section
            // name, owner name and site name only.
            this.SetPageTitle(userDomainName, string.Empty);
            // Adds an RSD discovery entry in the page header pointing at this user's gallery RSS
            // address built by SiteUrls.
            Header.AddRSDDiscovery(SiteUrls.Instance().GalleryRss(userDomainName));
            return base.View("Pages/Photos/Home.aspx");
        }

        /// <summary>
        /// Receives the gallery search box post and hands the search over to the ChannelPhoto
        /// controller instead of searching here, scoped to this gallery's owner.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Search(string userDomainName)
        {
            User domainUser = this.GetCurrentDomainUser(userDomainName);
            // An unknown domain user aborts the search with the platform's InvalidNotExistUser
            // error rather than searching site-wide.
            if (domainUser == null) throw new PRIBENIXException(ExceptionType.InvalidNotExistUser);
            RouteValueDictionary routeValues = new RouteValueDictionary();
            // Missing Keyword becomes an empty string, so the redirect always carries the key; the
            // user id is sent as a string route value, e.g. owner 42 gives SearchScopeUserID "42".
            routeValues["Keyword"] = Request.Form.GetString("Keyword", string.Empty);
            routeValues["SearchScopeUserID"] = domainUser.UserID.ToString();
            return RedirectToAction("Search", "ChannelPhoto", routeValues);
        }

        /// <summary>
        /// Page shell for the icon-sized listing; no photos are loaded here.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ListIconPhotos(string userDomainName, int? pageIndex)
        {
            this.SetPageTitle(userDomainName, string.Empty);
            return base.View("Pages/Photos/ListIconPhotos.aspx");
        }

        /// <summary>
        /// Page shell for icon listing filtered by a tag; the tag only feeds the page title in this
        /// action.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ListIconPhotosByTag(string userDomainName, string tagName, int? pageIndex)
        {
            // Neutralises markup in the tag before it reaches the title: raw angle brackets become
            // spaces and the upper-case encoded forms become HTML entities. Example: "a<b>%3Cc"
            // becomes "a b %3Cc" after the character replacements, then "a b &lt;c". Replace is
            // ordinal, so lower-case "%3c" is left as is.
            if (!string.IsNullOrEmpty(tagName))
                tagName = tagName.Replace('<', ' ')
                                 .Replace('>', ' ')
                                 .Replace("%3C", "&lt;")
                                 .Replace("%3E", "&gt;");

            this.SetPageTitle(userDomainName, tagName);
            return base.View("Pages/Photos/ListIconPhotosByTag.aspx");
        }

        /// <summary>
        /// Page for one album in icon layout; an unknown categoryID does not throw here, the view
        /// simply receives a null currentCategory and the default title.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ListIconPhotosByCategory(string userDomainName, int categoryID, int? pageIndex)
        {
            UserCategory currentCategory =
                        PhotoCategoryManager.Instance().GetUserCategory(categoryID);
            if (currentCategory != null)
                this.SetPageTitle(userDomainName, currentCategory.CategoryName);

            // The view reads this flag under the key "isManger" exactly as spelled, so renaming
            // the key means changing the view too.
            bool isManger = false;

            // Manager means the viewer owns this user domain or is a content administrator; the
            // same two-part test recurs across the controller.
            if (this.IsUserDomainOwner(userDomainName) || this.CurrentUser.IsContentAdministrator)
                isManger = true;

            base.ViewData["isManger"] = isManger;
            base.ViewData["currentCategory"] = currentCategory;

            return base.View("Pages/Photos/ListIconPhotosByCategory.aspx");
        }

        /// <summary>
        /// Slide-show page for one album; unlike the list variants it throws when the album is
        /// missing, and it has no AcceptVerbs attribute so any HTTP verb reaches it.
        /// </summary>
        public ActionResult SlideShowPhotosByCategory(string userDomainName, int categoryID, int? pageSize)
        {
            User domainUser = this.GetCurrentDomainUser(userDomainName);
            UserCategory currentCategory =
                        PhotoCategoryManager.Instance().GetUserCategory(categoryID);
            if (currentCategory == null)
                throw new ArgumentException(
                    String.Format("相簿：{0}不存在", categoryID));
            // Title uses the album name, so the category must be resolved before this call; the
            // null check above guarantees it here.
            this.SetPageTitle(userDomainName, currentCategory.CategoryName);//设置页面标题
            bool isManger = false;

            if (this.IsUserDomainOwner(userDomainName) || this.CurrentUser.IsContentAdministrator)
                isManger = true;

            base.ViewData["currentCategory"] = currentCategory;
            base.ViewData["isManger"] = isManger;

            return base.View("Pages/Photos/SlideShowPhotosByCategory.aspx");
        }

        /// <summary>
        /// Full-size list page for one album; behaves like ListIconPhotosByCategory, differing only
        /// in the view it returns.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ListPhotosByCategory(string userDomainName, int categoryID, int? pageIndex)
        {
            UserCategory currentCategory =
                        PhotoCategoryManager.Instance().GetUserCategory(categoryID);
            if (currentCategory != null)
                this.SetPageTitle(userDomainName, currentCategory.CategoryName);

            bool isManger = false;

            if (this.IsUserDomainOwner(userDomainName) || this.CurrentUser.IsContentAdministrator)
                isManger = true;

            base.ViewData["isManger"] = isManger;
            base.ViewData["currentCategory"] = currentCategory;

            return this.View("Pages/Photos/ListPhotosByCategory.aspx");
        }

        /// <summary>
        /// Full-size list page for a tag; the tag is cleaned the same way as in the icon variant
        /// before it becomes part of the title.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ListPhotosByTag(string userDomainName, string tagName, int? pageIndex)
        {
            if (!string.IsNullOrEmpty(tagName))
                tagName = tagName.Replace('<', ' ')
                                 .Replace('>', ' ')
                                 .Replace("%3C", "&lt;")
                                 .Replace("%3E", "&gt;");

            this.SetPageTitle(userDomainName, tagName);

            return base.View("Pages/Photos/ListPhotosByTag.aspx");
        }

        /// <summary>
        /// Translates a numeric user id into the user-name route used by the album page, starting
        /// at page 1; a missing user throws instead of redirecting.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ListIconPhotosByCategoryWithUserID(int userID, int categoryID)
        {
            User domainUser = Users.GetUser(userID);
            if (domainUser == null)
            {
                throw new ArgumentException(string.Format("{0}用户不存在", userID));
            }

            return this.RedirectToAction("ListIconPhotosByCategory", new { userDomainName = domainUser.UserName, categoryID = categoryID, pageIndex = 1 });
        }

        /// <summary>
        /// Album overview page; a missing category leaves the default title and still renders the
        /// view.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ShowPhotoCategory(string userDomainName, int categoryID, int? pageIndex)
        {
            UserCategory currentCategory =
                        PhotoCategoryManager.Instance().GetUserCategory(categoryID);
            if (currentCategory != null)
                this.SetPageTitle(userDomainName, currentCategory.CategoryName);

            return View("Pages/Photos/ShowPhotoCategory.aspx");
        }

        /// <summary>
        /// Detail page for one photo: checks that owner and photo exist, enforces privacy, counts
        /// the visit, sets title and meta tags and tells the view whether the photo is recommended.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get), UserDomainAuthorize(RequireOwnerOrAdministrator = false),
        UserVisitAndUserDomainHitTime]
        public ActionResult ShowPhoto(string userDomainName, int threadID, int? pageIndex)
        {
            User domainUser = Users.GetUser(userDomainName);
            if (domainUser == null)
                throw new ArgumentException(string.Format("{0}用户不存在", userDomainName));

            // The three boolean flags select how much of the photo is loaded; this same
            // combination is used by every read-only display action here.
            Photo currentPhoto = Photos.GetPhoto(threadID, true, false, true);
            if (currentPhoto == null)
                throw new ArgumentException(string.Format("{0}图片不存在", threadID));

            // Private photos are only visible to the domain owner or a content administrator;
            // anyone else gets a PostIsProtected error naming the photo subject.
            if (!currentPhoto.IsPublic && !IsUserDomainOwner(userDomainName) && !CurrentUser.IsContentAdministrator)
                throw new PRIBENIXException(ExceptionType.PostIsProtected, string.Format("图片\"{0}\"拒绝访问", currentPhoto.Subject));

            // Counters are bumped only after the existence and privacy checks, so denied or
            // missing photos are not counted; one counter is per gallery owner, the other per
            // photo.
            this.AddWebCount(typeof(PhotoSectionCounter), domainUser.UserID);
            this.AddWebCount(typeof(PhotoCounter), threadID);

            this.SetPageTitle(userDomainName, currentPhoto.Subject);

            // Keywords and description meta tags come from the photo's tags, subject, author and
            // body; see SetPageMeta for how the strings are assembled.
            this.SetPageMeta(currentPhoto);

            var isRecommended = false;
            
            // Fetches recommended items for the gallery application and scans them for this photo;
            // only the records this query returns are scanned.
            RecommendedItemQuery recommendedItemQuery = new RecommendedItemQuery();
            recommendedItemQuery.ApplicationID = ApplicationIDs.Instance().Gallery();
            PagingDataSet<RecommendedItem> recommends =
                RecommendedItems.GetRecommendedItems(recommendedItemQuery);
            if (recommends != null && recommends.TotalRecords > 0)
            {
                foreach (var recommendedItem in recommends.Records)
                {
                     // Recommended items are matched by ItemID against the photo's ThreadID; the
                     // loop stops at the first hit.
                     if (recommendedItem.ItemID == currentPhoto.ThreadID)
                     {
                         isRecommended = true;
                         break;
                     }
                }
            }

            base.ViewData["isRecommended"] = isRecommended;

            base.ViewData["currentDomainUser"] = domainUser;
            base.ViewData["currentUser"] = CurrentUser;
            base.ViewData["currentPhoto"] = currentPhoto;

            // The view compares a photo's SpecialOrder with this value to show whether it is
            // pinned; it must stay equal to what SetTop writes.
            base.ViewData["topSpecialOrder"] = setSpecialOrder;

            return View("Pages/Photos/ShowPhoto.aspx");
        }

        /// <summary>
        /// Redirects a numeric user id link to the canonical ShowPhoto route keyed by user name.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get), UserDomainAuthorize(RequireOwnerOrAdministrator = false)]
        public ActionResult ShowPhotoWithUserID(int userID, int threadID)
        {
            User user = Users.GetUser(userID);
            if (user == null)
                throw new ArgumentException(string.Format("{0}用户不存在", userID));

            return RedirectToAction("ShowPhoto", new { userDomainName = user.UserName, threadID = threadID });
        }

        /// <summary>
        /// Shows one photo at a chosen rendition size, with the same privacy rule as ShowPhoto; the
        /// photo is the view model.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ShowSizesPhoto(string userDomainName, int threadID, GalleryImageType? galleryImageType)
        {
            Photo currentPhoto = Photos.GetPhoto(threadID, true, false, true);
            if (currentPhoto == null)
                throw new ArgumentException(string.Format("{0}图片不存在", threadID));
            if (!currentPhoto.IsPublic && !IsUserDomainOwner(userDomainName) && !CurrentUser.IsContentAdministrator)
                throw new PRIBENIXException(ExceptionType.PostIsProtected, string.Format("图片\"{0}\"拒绝访问", currentPhoto.Subject));
            // No size in the request falls back to TinyView; any supplied enum value is used as
            // given.
            GalleryImageType displaySize = GalleryImageType.TinyView;
            if (galleryImageType.HasValue)
                displaySize = galleryImageType.Value;

            SetPageTitle(userDomainName, "不同尺寸");

            ViewData["GalleryImageType"] = displaySize;
            return View("Pages/Photos/ShowSizesPhoto.aspx", currentPhoto);
        }

        /// <summary>
        /// Slide-show page shell; the slides themselves are produced by Control_SlideShowPhotos and
        /// the slide list partials.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get), UserVisitAndUserDomainHitTime,
        UserDomainAuthorize(RequireOwnerOrAdministrator = false)]
        public ActionResult SlideShowPhotos(string userDomainName, int? categoryID, string tagName, int? pageSize)
        {
            return View("Pages/Photos/SlideShowPhotos.aspx");
        }

        /// <summary>
        /// Partial listing of thumbnails, 8 per page, filtered by owner and optionally tag and
        /// album, with optional sort field and direction.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get), UserVisitAndUserDomainHitTime,
        UserDomainAuthorize(RequireOwnerOrAdministrator = false)]
        public ActionResult Control_ListThumbnailPhotos(string userDomainName, int? categoryID, string tagName,
           int? pageIndex, PhotoSortBy? sortBy, SortOrder? sortOrder)
        {
            // Same markup cleaning as the page actions, applied before the tag becomes a query
            // filter.
            if (!string.IsNullOrEmpty(tagName))
                tagName = tagName.Replace('<', ' ')
                                 .Replace('>', ' ')
                                 .Replace("%3C", "&lt;")
                                 .Replace("%3E", "&gt;");

            User domainUser = GetCurrentDomainUser(userDomainName);

            // Every render of this partial counts as a hit on the owner's gallery section.
            this.AddWebCount(typeof(PhotoSectionCounter), domainUser.UserID);

            PhotoQuery photoQuery = new PhotoQuery();
            PagingDataSet<Photo> photos = new PagingDataSet<Photo>();

            // Owners and content administrators see private photos too; other viewers are limited
            // to public ones.
            if (IsUserDomainOwner(userDomainName) || this.CurrentUser.IsContentAdministrator)
            {
                photoQuery.OnlyPublic = false;
            }
            else
            {
                //一般访问者    
                photoQuery.OnlyPublic = true;
            }

            photoQuery.OwnerUserID = domainUser.UserID;

            if (!string.IsNullOrEmpty(tagName))
                photoQuery.TagName = tagName;
            // Zero or negative categoryID means no album filter, so callers can pass 0 or -1 for
            // "all albums".
            if (categoryID.HasValue && categoryID.Value > 0)
                photoQuery.UserCategoryID = categoryID.Value;
            if (pageIndex.HasValue)
                photoQuery.PageIndex = pageIndex.Value;
            // Page size is fixed here regardless of any request value.
            photoQuery.PageSize = 8;
            // Sort field and direction are applied only when supplied; otherwise whatever defaults
            // PhotoQuery carries are used.
            if (sortBy.HasValue)
            {
                photoQuery.SortBy = sortBy.Value;
            }
            if (sortOrder.HasValue)
            {
                photoQuery.SortOrder = sortOrder.Value;
            }

            photos = Photos.GetPhotos(photoQuery);

            // The owner-or-administrator test is evaluated again to set the IsManager flag that
            // lets the partial show edit controls.
            if (IsUserDomainOwner(userDomainName) || this.CurrentUser.IsContentAdministrator)
                ViewData["IsManager"] = true;
            else
                ViewData["IsManager"] = false;

            return PartialView("Controls/Photos/ListThumbnailPhotos.ascx", photos);
        }

        /// <summary>
        /// Icon-sized counterpart of Control_ListThumbnailPhotos; the query is built identically,
        /// only the page size of 48 and the partial differ.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get), UserDomainAuthorize(RequireOwnerOrAdministrator = false),
        UserVisitAndUserDomainHitTime]
        public ActionResult Control_ListIconPhotos(string userDomainName, int? categoryID, string tagName,
            int? pageIndex, PhotoSortBy? sortBy, SortOrder? sortOrder)
        {
            // Same tag cleaning as in the thumbnail partial.
            if (!string.IsNullOrEmpty(tagName))
                tagName = tagName.Replace('<', ' ')
                                 .Replace('>', ' ')
                                 .Replace("%3C", "&lt;")
                                 .Replace("%3E", "&gt;");

            User domainUser = GetCurrentDomainUser(userDomainName);

            this.AddWebCount(typeof(PhotoSectionCounter), domainUser.UserID);

            PhotoQuery photoQuery = new PhotoQuery();
            PagingDataSet<Photo> photos = new PagingDataSet<Photo>();

            // Private photos are included only for owner or content administrator.
            if (IsUserDomainOwner(userDomainName) || this.CurrentUser.IsContentAdministrator)
            {
                photoQuery.OnlyPublic = false;
            }
            else
            {
                //一般访问者    
                photoQuery.OnlyPublic = true;
            }

            photoQuery.OwnerUserID = domainUser.UserID;

            if (!string.IsNullOrEmpty(tagName))
                photoQuery.TagName = tagName;
            if (categoryID.HasValue && categoryID.Value > 0)
                photoQuery.UserCategoryID = categoryID.Value;
            if (pageIndex.HasValue)
                photoQuery.PageIndex = pageIndex.Value;
            // 48 icons per page, fixed.
            photoQuery.PageSize = 48;
            if (sortBy.HasValue)
            {
                photoQuery.SortBy = sortBy.Value;
            }
            if (sortOrder.HasValue)
            {
                photoQuery.SortOrder = sortOrder.Value;
            }

            photos = Photos.GetPhotos(photoQuery);

            // Drives the edit controls in the icon partial.
            if (IsUserDomainOwner(userDomainName) || this.CurrentUser.IsContentAdministrator)
                ViewData["IsManager"] = true;
            else
                ViewData["IsManager"] = false;

            return PartialView("Controls/Photos/ListIconPhotos.ascx", photos);
        }

        /// <summary>
        /// Block of the owner's ten newest photos for embedding on the user-domain home page, plus
        /// a flag saying whether the block should be shown.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get), UserDomainAuthorize(RequireOwnerOrAdministrator = false),
        UserVisitAndUserDomainHitTime]
        public ActionResult Control_ListPhotosBlock(string userDomainName)
        {
            User domainUser = GetCurrentDomainUser(userDomainName);

            PhotoQuery photoQuery = new PhotoQuery();
            PagingDataSet<Photo> photos = new PagingDataSet<Photo>();

            if (IsUserDomainOwner(userDomainName) || this.CurrentUser.IsContentAdministrator)
            {
                photoQuery.OnlyPublic = false;
            }
            else
            {
                //一般访问者    
                photoQuery.OnlyPublic = true;
            }

            photoQuery.OwnerUserID = domainUser.UserID;
            // Paging is switched off and PageSize is set to 10, newest first by creation date, so
            // the block shows the latest uploads.
            photoQuery.EnablePaging = false;
            photoQuery.PageSize = 10;
            photoQuery.SortBy = PhotoSortBy.CreatedDate;
            photoQuery.SortOrder = SortOrder.Descending;

            photos = Photos.GetPhotos(photoQuery);

            bool isManager = false;

            if (IsUserDomainOwner(userDomainName) || this.CurrentUser.IsContentAdministrator)
                isManager = true;

            bool isShow = false;

            // Per-user setting for the gallery application; together with the global enable flag
            // it decides isShow.
            var settings = UserApplicationSettingss.GetUserApplicationSetting(domainUser.UserID,ApplicationIDs.Instance().Gallery());

            // The block shows only when the gallery application is enabled site-wide and the owner
            // chose to display it in the user domain.
            if (Applications.IsEnabled(ApplicationIDs.Instance().Gallery()) && settings.DisplayInUserDomain)
                isShow = true;

            base.ViewData["isShow"] = isShow;
            base.ViewData["isManager"] = isManager;

            return this.PartialView("Controls/Photos/ListPhotosBlock.ascx", photos);
        }

        /// <summary>
        /// Renders the size-switching partial; all data it shows is resolved by the partial, not by
        /// this action.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get), UserVisitAndUserDomainHitTime,
        UserDomainAuthorize(RequireOwnerOrAdministrator = false)]
        public ActionResult Control_ShowSizesView(string userDomainName, int threadID, GalleryImageType galleryImageType)
        {
            return PartialView("Controls/Photos/ShowSizesView.ascx");
        }

        /// <summary>
        /// Exif page for one photo: title first, then existence and privacy checks, then the Exif
        /// tag list as view model.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get), UserVisitAndUserDomainHitTime,
        UserDomainAuthorize(RequireOwnerOrAdministrator = false)]
        public ActionResult ShowPhotoExif(string userDomainName, int threadID)
        {
            SetPageTitle(userDomainName, "Exif信息");

            User domainUser = GetCurrentDomainUser(userDomainName);

            Photo currentPhoto = Photos.GetPhoto(threadID, true, false, true);

            if (currentPhoto == null)
                throw new ArgumentException(string.Format("{0}图片不存在", threadID));

            if (!currentPhoto.IsPublic && !IsUserDomainOwner(userDomainName) && !CurrentUser.IsContentAdministrator)
                throw new PRIBENIXException(ExceptionType.PostIsProtected, string.Format("图片\"{0}\"拒绝访问", currentPhoto.Subject));

            // Exif tags are read by thread id; the photo itself travels separately in ViewData for
            // the page header.
            List<Tag> exifTags = Photos.GetExifTags(threadID);
            ViewData["currentPhoto"] = currentPhoto;
            return View("Pages/Photos/ShowPhotoExif.aspx", exifTags);
        }

        /// <summary>
        /// Partial slide strip positioned on the page that contains the given photo, using the same
        /// owner, visibility, album and tag filters as the strip content.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get), UserDomainAuthorize(RequireOwnerOrAdministrator = false)
        ]
        public ActionResult Control_SlideListPhotos(string userDomainName, int threadID, int? categoryID, string tagName, int? pageSize)
        {
            // Same tag cleaning as the other tag-filtered actions.
            if (!string.IsNullOrEmpty(tagName))
                tagName = tagName.Replace('<', ' ')
                                 .Replace('>', ' ')
                                 .Replace("%3C", "&lt;")
                                 .Replace("%3E", "&gt;");

            User domainUser = GetCurrentDomainUser(userDomainName);
            Photo currentPhoto = Photos.GetPhoto(threadID, true, false, true);
            if (currentPhoto == null)
                throw new ArgumentException(string.Format("{0}图片不存在", threadID));


            // Paging stays on here because the strip shows one page at a time around the current
            // photo.
            PhotoQuery photoQuery = new PhotoQuery();
            photoQuery.OwnerUserID = domainUser.UserID;
            photoQuery.EnablePaging = true;
            // Owner and content administrator see private photos too, so the page position is
            // computed over the set they actually see.
            if (CurrentUser.IsContentAdministrator || IsUserDomainOwner(userDomainName))
                photoQuery.OnlyPublic = false;
            else
                photoQuery.OnlyPublic = true;
            if (categoryID.HasValue && categoryID.Value > 0)
                photoQuery.UserCategoryID = categoryID.Value;
            if (!string.IsNullOrEmpty(tagName))
                photoQuery.TagName = tagName;
            // Non-positive or missing pageSize falls back to 4 slides per page.
            if (pageSize.HasValue && pageSize.Value > 0)
                photoQuery.PageSize = pageSize.Value;
            else
                photoQuery.PageSize = 4;

            // All filters must be set before this call so the page index is computed over the same
            // filtered set that GetPhotos returns next.
            photoQuery.PageIndex = Photos.GetPageIndex(photoQuery, threadID, true);

            PagingDataSet<Photo> photos = Photos.GetPhotos(photoQuery);

            // Caption for the strip built from the owner's display name; it is independent of the
            // album or tag filter.
            ViewData["slideShowName"] = string.Format("{0}的所有图片", domainUser.DisplayName);
            ViewData["totalRecords"] = photos.TotalRecords;
            // Product of page index and page size handed to the view, e.g. page index 3 with 4 per
            // page gives 12.
            ViewData["lastNumber"] = photoQuery.PageIndex * photoQuery.PageSize;
            ViewData["pageSize"] = photoQuery.PageSize;

            return PartialView("Controls/Photos/SlideListPhotos.ascx", photos);
        }

        /// <summary>
        /// Returns one page of slide-strip content for an explicit page index, with the same
        /// filters and default page size of 4 as Control_SlideListPhotos, without locating a
        /// particular photo.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get), UserDomainAuthorize(RequireOwnerOrAdministrator = false)]
        public ActionResult Control_SildeListPhotosContent(string userDomainName, int pageIndex, int? pageSize, int? categoryID, string tagName)
        {
            // Same tag cleaning.
            if (!string.IsNullOrEmpty(tagName))
                tagName = tagName.Replace('<', ' ')
                                 .Replace('>', ' ')
                                 .Replace("%3C", "&lt;")
                                 .Replace("%3E", "&gt;");

            User domainUser = GetCurrentDomainUser(userDomainName);


            PhotoQuery photoQuery = new PhotoQuery();
            photoQuery.OwnerUserID = domainUser.UserID;
            photoQuery.EnablePaging = true;
            // Visibility rule matches Control_SlideListPhotos so both return pages of the same
            // sequence.
            if (CurrentUser.IsContentAdministrator || IsUserDomainOwner(userDomainName))
                photoQuery.OnlyPublic = false;
            else
                photoQuery.OnlyPublic = true;
            if (categoryID.HasValue && categoryID.Value > 0)
                photoQuery.UserCategoryID = categoryID.Value;
            if (!string.IsNullOrEmpty(tagName))
                photoQuery.TagName = tagName;
            // Page size must match the strip's, otherwise page boundaries would differ from the
            // ones used to position it.
            if (pageSize.HasValue && pageSize.Value > 0)
                photoQuery.PageSize = pageSize.Value;
            else
                photoQuery.PageSize = 4;

            photoQuery.PageIndex = pageIndex;

            PagingDataSet<Photo> photos = Photos.GetPhotos(photoQuery);

            return PartialView("Controls/Photos/SlideListPhotosContent.ascx", photos);
        }

        /// <summary>
        /// 生成幻灯片所需要的script
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <param name="categoryID"></param>
        /// <param name="tagName"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get),
        UserDomainAuthorize(RequireOwnerOrAdministrator = false)]
        public ActionResult Control_SlideShowPhotos(string userDomainName, int? categoryID, string tagName, int? pageSize)
        {

            // Tag cleaning before the tag becomes a query filter.
            if (!string.IsNullOrEmpty(tagName))
                tagName = tagName.Replace('<', ' ')
                                 .Replace('>', ' ')
                                 .Replace("%3C", "&lt;")
                                 .Replace("%3E", "&gt;");

            User domainUser = GetCurrentDomainUser(userDomainName);


            // Paging is disabled; PageSize is only set when a positive value is given. OnlyPublic
            // is switched off for owner or administrator and otherwise keeps PhotoQuery's default.
            PhotoQuery photoQuery = new PhotoQuery();
            photoQuery.OwnerUserID = domainUser.UserID;
            if (!string.IsNullOrEmpty(tagName))
                photoQuery.TagName = tagName;
            if (categoryID.HasValue && categoryID.Value > 0)
                photoQuery.UserCategoryID = categoryID.Value;
            photoQuery.EnablePaging = false;
            if (pageSize.HasValue && pageSize.Value > 0)
                photoQuery.PageSize = pageSize.Value;

            if (IsUserDomainOwner(userDomainName) || this.CurrentUser.IsContentAdministrator)
                photoQuery.OnlyPublic = false;

            PagingDataSet<Photo> photos = Photos.GetPhotos(photoQuery);

            // Emits a script block declaring the JavaScript array FullGalleryShowArr, one
            // SlideshowElement per non-null photo; i both numbers the slides and decides when a
            // separating comma is needed.
            StringBuilder s = new StringBuilder();
            int i = 0;

            s.AppendFormat("<script type=\"text/javascript\">"
                            + "  var FullGalleryShowArr =[");

            // Null records are skipped without advancing i, so slide numbers stay contiguous from
            // 0.
            foreach (Photo item in photos.Records)
            {
                if (item != null)
                {
                    // Every element after the first is prefixed with a comma, so the array literal
                    // never has a leading or trailing comma; two photos give "[new
                    // SlideshowElement(...,0,...),new SlideshowElement(...,1,...) ]".
                    if (i > 0)
                    {
                        // Arguments in order: absolute full-view image URL, slide number, subject,
                        // body, detail page URL, subject again, absolute tiny-view URL; subject
                        // and body have tags stripped and are JavaScript-string-encoded because
                        // they sit inside single quotes.
                        s.AppendFormat(",new SlideshowElement('{0}',{1},'{2}','{3}','{4}','{5}','{6}')",
                            WebUtils.FullPath(SiteUrls.Instance().PictureUrl(item.ThreadID, GalleryImageType.FullView)),
                            i,
                            HttpUtility.JavaScriptStringEncode(HtmlUtils.StripAllTags(item.Subject, false)),
                            HttpUtility.JavaScriptStringEncode(HtmlUtils.StripAllTags(item.Body, false)),
                            Url.Action("ShowPhoto", "Photo", new { userDomainName = userDomainName, threadID = item.ThreadID }),
                            HttpUtility.JavaScriptStringEncode(HtmlUtils.StripAllTags(item.Subject, false)),
                            WebUtils.FullPath(SiteUrls.Instance().PictureUrl(item.ThreadID, GalleryImageType.TinyView))
                            );
                    }
                    else
                    {
                        // First element: same arguments as the branch above, without the leading
                        // comma.
                        s.AppendFormat("new SlideshowElement('{0}',{1},'{2}','{3}','{4}','{5}','{6}')",
                           WebUtils.FullPath(SiteUrls.Instance().PictureUrl(item.ThreadID, GalleryImageType.FullView)),
                           i,
                           HttpUtility.JavaScriptStringEncode(HtmlUtils.StripAllTags(item.Subject, false)),
                           HttpUtility.JavaScriptStringEncode(HtmlUtils.StripAllTags(item.Body, false)),
                           Url.Action("ShowPhoto", "Photo", new { userDomainName = userDomainName, threadID = item.ThreadID }),
                           HttpUtility.JavaScriptStringEncode(HtmlUtils.StripAllTags(item.Subject, false)),
                            WebUtils.FullPath(SiteUrls.Instance().PictureUrl(item.ThreadID, GalleryImageType.TinyView))
                           );
                    }
                    // Incremented only for photos actually written.
                    i++;
                }
            }
            s.AppendFormat(" ];"
                            + "  </"
                            + "script>");
            // The finished script is passed as a raw string; the partial writes it into the page.
            ViewData["elements"] = s.ToString();
            return PartialView("Controls/Photos/SlideShowPhotos.ascx");
        }

        /// <summary>
        /// Upload page for batch uploads: builds a file-dialog filter from the allowed extensions
        /// and passes the gallery attachment settings to the view; no verb or authorization
        /// attribute is applied.
        /// </summary>
        public ActionResult UploadPhotos(string userDomainName)
        {
            User user = GetCurrentDomainUser(userDomainName);
            SetPageTitle(userDomainName, "批量上传图片");

            // Cast to the gallery-specific settings type; a different settings type would raise
            // InvalidCastException here.
            var setting = (GalleryAttachmentSettings)GalleryAttachmentManager.Instance().Settings;
            var extensions = GalleryAttachmentManager.Instance().Settings.Extensions;

            StringBuilder s = new StringBuilder();
            // Extensions is a comma-separated list; empty entries are skipped, e.g. "jpg,png,,gif"
            // becomes "*.jpg;*.png;*.gif;" with a trailing semicolon.
            string[] fileTypeArr = extensions.Split(new char[] { ',' });
            foreach (string fileType in fileTypeArr)
            {
                if (!string.IsNullOrEmpty(fileType))
                    s.AppendFormat("*.{0};", fileType);
            }

            ViewData["uploadPhotoTypes"] = s.ToString();
            ViewData["photoAttachmentSettings"] = setting;

            // Second argument is the master page name, left empty; the domain user is the view
            // model.
            return View("Pages/Photos/UploadPhotos.aspx", string.Empty, user);
        }

        /// <summary>
        /// Edit form for one photo, or an empty form for a new photo when threadID is missing or
        /// not positive; existing photos must belong to the caller per ValidateItemOwner.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get), UserDomainAuthorize(RequireOwnerOrAdministrator = true)]
        public ActionResult EditPhoto(string userDomainName, int? threadID)
        {
            User domainUser = GetCurrentDomainUser(userDomainName);
            PhotoSection galleries = PhotoSections.GetSection(domainUser.UserID);
            Photo currentPhoto = new Photo();
            // Only a positive id loads an existing photo; a missing one throws instead of silently
            // falling back to creation.
            if (threadID.HasValue && threadID.Value > 0)
            {
                currentPhoto = Photos.GetPhoto(threadID.Value, true, false, true);
                if (currentPhoto == null)
                    throw new ArgumentException(String.Format("{0}图片不存在", threadID));
                ValidateItemOwner(currentPhoto.OwnerUserID);
            }
            else
            {
                // ThreadID -1 marks a new photo; UpdatePhoto and the title below both treat
                // ThreadID <= 0 as "create".
                currentPhoto.ThreadID = -1;
            }

            if (currentPhoto.ThreadID > 0)
                SetPageTitle(userDomainName, string.Format("编辑:{0}", currentPhoto.Subject));
            else
                SetPageTitle(userDomainName, "创建图片");

            ViewData["currentDomainUser"] = domainUser;
            // Upload limits shown on the form: allowed extensions as configured and
            // MaxAttachmentSize, which is in kilobytes, matching the byte check in UpdatePhoto.
            ViewData["restrictIllustration"] = string.Format("允许上传类型：{0}；容量最大限制在{1}K以内。",
                GalleryAttachmentManager.Instance().Settings.Extensions,
                GalleryAttachmentManager.Instance().Settings.MaxAttachmentSize);


            // Empty master name; the photo (existing or new) is the model.
            return View("Pages/Photos/EditPhoto.aspx", string.Empty, currentPhoto);
        }

        /// <summary>
        /// Redirects a numeric user id link to the canonical EditPhoto route.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get), UserDomainAuthorize(RequireOwnerOrAdministrator = true)]
        public ActionResult EditPhotoWithUserID(int userID, int threadID)
        {
            User user = Users.GetUser(userID);
            if (user == null)
            {
                throw new ArgumentException(string.Format("{0}用户不存在", userID));
            }

            return RedirectToAction("EditPhoto", new { userDomainName = user.UserName, threadID = threadID });
        }

        /// <summary>
        /// Bulk edit form for the owner's photos by creation date, with the ids carried in a
        /// comma-separated ViewData string that UpdatePhotos later reads back.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get), UserDomainAuthorize(RequireOwnerOrAdministrator = true)]
        public ActionResult EditPhotos(string userDomainName, int? photoCount)
        {
            User domainUser = GetCurrentDomainUser(userDomainName);
            PhotoQuery query = new PhotoQuery();
            query.OwnerUserID = domainUser.UserID;
            query.SortBy = PhotoSortBy.CreatedDate;
            query.EnablePaging = false;

            // photoCount limits how many photos are fetched; missing or non-positive leaves
            // PageSize 0.
            if (photoCount.HasValue && photoCount.Value > 0)
                query.PageSize = photoCount.Value;
            else
                query.PageSize = 0; 

            PagingDataSet<Photo> photos = Photos.GetPhotos(query);
            StringBuilder list = new StringBuilder();
            foreach (Photo item in photos.Records)
            {
                if (item != null)
                {
                    // Each id is followed by a comma, e.g. "12,15,"; UpdatePhotos skips the
                    // resulting empty entry when splitting.
                    list.AppendFormat("{0},", item.ThreadID);
                    // Every listed photo is checked for ownership; a foreign photo aborts the
                    // whole page.
                    ValidateItemOwner(item.OwnerUserID);
                }
            }

            ViewData["editPhotoIDs"] = list.ToString();

            return View("Pages/Photos/EditPhotos.aspx", photos);
        }

        /// <summary>
        /// Saves the bulk edit form: for each id, the subject and body fields named with that id,
        /// plus an optional album cover choice; accepts any HTTP verb.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = true)]
        public ActionResult UpdatePhotos(string userDomainName, string photoIDs)
        {
            if (!string.IsNullOrEmpty(photoIDs))
            {
                // Ids come from the hidden list built by EditPhotos; empty entries are skipped,
                // but any non-numeric entry makes Convert.ToInt32 throw FormatException before any
                // photo is saved.
                string[] list = photoIDs.Split(new char[] { ',' });
                List<int> ids = new List<int>();

                int featureID=0;
                foreach (string id in list)
                {
                    if (!string.IsNullOrEmpty(id))
                        ids.Add(Convert.ToInt32(id));
                }

                // Posted id of the photo chosen as album cover; absent means "0", which never
                // matches a photo id.
                featureID =Convert.ToInt32(this.Request.Form.GetString("categoryFeatureItemID","0"));

                foreach (int photo in ids)
                {
                    Photo p = Photos.GetPhoto(photo, false, false, true);
                    if (p != null)
                    {
                        // Ownership is checked per photo before any change to it is made, so a
                        // foreign id stops processing at that photo; earlier ones are already
                        // saved.
                        ValidateItemOwner(p.OwnerUserID);

                        //设置封面
                        if(photo==featureID && p.UserCategory !=null)
                        {
                            p.UserCategory.FeaturedItemID = featureID;
                            PhotoCategoryManager.Instance().UpdateUserCategory(p.UserCategory);
                        }

                        // Form fields are keyed by id, e.g. photo 15 reads subject15 and body15; a
                        // missing subject falls back to the original file name.
                        p.Subject = Request.Form.GetString(string.Format("subject{0}", photo), p.FileName).Trim();
                        p.Body = Request.Form.GetString(string.Format("body{0}", photo), string.Empty);
                        Photos.UpdatePhoto(p);
                    }
                }
            }

            // Always returns to the gallery home page, whether or not any ids were posted.
            return RedirectToAction(
                "Home",
                "Photo",
                new { userDomainName = userDomainName });
        }

        /// <summary>
        /// Creates or updates a single photo from the edit form: metadata, optional new image file,
        /// album cover flag, club recommendations and tags, in that order, then returns to the edit
        /// form.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = true), AcceptVerbs(HttpVerbs.Post)]
        public ActionResult UpdatePhoto(string userDomainName, int? threadID)
        {
            User domainUser = GetCurrentDomainUser(userDomainName);
            Photo currentPhoto = new Photo();
            PhotoSection galleries = PhotoSections.GetSection(domainUser.UserID);
            // Positive threadID loads and ownership-checks an existing photo; otherwise the -1
            // marker means create.
            if (threadID.HasValue && threadID.Value > 0)
            {
                currentPhoto = Photos.GetPhoto(threadID.Value, true, false, true);
                if (currentPhoto == null)
                    throw new ArgumentException(String.Format("{0}图片不存在", threadID.Value));
                ValidateItemOwner(currentPhoto.OwnerUserID);
            }
            else
                currentPhoto.ThreadID = -1;

            currentPhoto.Subject =
                Request.Form.Get<string>("PhotoName", string.Empty).Trim();
            // A blank name stops the save and sends the user back to the form with an error
            // message; nothing is written.
            if (string.IsNullOrEmpty(currentPhoto.Subject))
            {
                TempData["StatusMessageType"] = -1;
                TempData["StatusMessageContent"] = "请填写图片名称";
                return RedirectToAction("EditPhoto",
                               "Photo",
                               new { userDomainName = userDomainName, threadID = currentPhoto.ThreadID });

            }

            currentPhoto.Body =
                Request.Form.Get<string>("PhotoDescription", string.Empty);
            // Album and site category default to 0 when their drop-downs are not posted.
            currentPhoto.UserCategoryID =
                Request.Form.Get<int>("photoUserCategoryDDL", 0);
            currentPhoto.SiteCategoryID =
                Request.Form.Get<int>("photoSiteCategoryDDL", 0);

            // Only the exact strings "true" or "True" make the photo public; any other value, or
            // no value, makes it private.
            if (Request.Form["IsPublic"] == "true" || Request.Form["IsPublic"] == "True")
                currentPhoto.IsPublic = true;
            else
                currentPhoto.IsPublic = false;

            // Owner and author are assigned only on creation; updates keep the original owner.
            if (currentPhoto.ThreadID <= 0)
            {
                currentPhoto.OwnerUserID = domainUser.UserID;
                currentPhoto.Author = domainUser.DisplayName;
            }



            //添加或更新附件

            bool needUpdateAttachment = false;
            // Only the first posted file is considered; needUpdateAttachment tells the save step
            // whether to pass a new image stream.
            HttpPostedFileBase attachment = null;
            if (Request.Files.Count > 0)
            {
                attachment = Request.Files[0];
                // An empty file input on an existing photo means "keep the current image".
                if (attachment.ContentLength == 0 && currentPhoto.ThreadID > 0)
                {
                    needUpdateAttachment = false;
                }
                else	//添加新附件    
                {
                    // Empty file on a new photo is rejected with a message and a redirect back to
                    // the form.
                    if (attachment.ContentLength == 0)
                    {
                        TempData["StatusMessageType"] = -1;
                        TempData["StatusMessageContent"] = "上传图片大小不能为0字节";
                        return RedirectToAction("EditPhoto",
                               "Photo",
                               new { userDomainName = userDomainName, threadID = currentPhoto.ThreadID });
                    }
                    else if (attachment.ContentLength >
                          GalleryAttachmentManager.Instance().Settings.MaxAttachmentSize * 1024)
                    {
                        TempData["StatusMessageType"] = -1;
                        TempData["StatusMessageContent"] = string.Format("上传图片大小不能超过{0}K",
                            GalleryAttachmentManager.Instance().Settings.MaxAttachmentSize);
                        return RedirectToAction("EditPhoto",
                              "Photo",
                              new { userDomainName = userDomainName, threadID = currentPhoto.ThreadID });
                    }
                    else
                    {
                        //验证扩展名
                        if (!string.IsNullOrEmpty(attachment.FileName))
                        {
                            // Text after the last dot; with no dot LastIndexOf gives -1, so the
                            // whole file name is compared.
                            string fileType = attachment.FileName.Substring(attachment.FileName.LastIndexOf(".") + 1);
                            string extensions =
                                GalleryAttachmentManager.Instance().Settings.Extensions;
                            StringBuilder s = new StringBuilder();
                            string[] fileTypeArr = extensions.Split(new char[] { ',' });
                            bool isExtension = false;
                            // Case-insensitive match against each configured extension, e.g.
                            // "Beach.JPG" passes with "jpg,png"; once matched, the rest is
                            // skipped.
                            foreach (string extension in fileTypeArr)
                            {
                                if (!isExtension && !string.IsNullOrEmpty(extension))
                                {
                                    if (string.Compare(extension, fileType, true) == 0)
                                    {
                                        isExtension = true;
                                    }
                                }
                            }

                            // A disallowed extension sends the user back with the list of allowed
                            // types and saves nothing.
                            if (!isExtension)
                            {
                                TempData["StatusMessageType"] = -1;
                                TempData["StatusMessageContent"] = 
                            string.Format("允许上传图片类型有：{0}",GalleryAttachmentManager.Instance().Settings.Extensions);
                                return RedirectToAction("EditPhoto",
                                                        "Photo",
                                                        new { userDomainName = userDomainName, threadID = currentPhoto.ThreadID });

                            }
                        }

                        //创建、或者更新附件        
                        //取得附件名称 
                        string filename = attachment.FileName.Substring(
                            attachment.FileName.LastIndexOf("\\") + 1);
                        // A new attachment record is created for new photos, or when name or size
                        // differ from the stored attachment; re-posting the same file leaves
                        // needUpdateAttachment false and the image untouched.
                        if (currentPhoto.ThreadID <= 0 ||
                            (currentPhoto != null &&
                             (filename != currentPhoto.Attachment.FileName ||
                              attachment.ContentLength != currentPhoto.Attachment.ContentSize)))
                        {
                            Attachment newAttachment = new DalroNia.Application.Attachment();
                            newAttachment.ContentSize = attachment.ContentLength;
                            newAttachment.ContentType = attachment.ContentType;
                            newAttachment.DateCreated = DateTime.Now;
                            newAttachment.FileName = filename;
                            currentPhoto.Attachment = newAttachment;
                            needUpdateAttachment = true;
                        }
                    }
                }
            }

            //是否更新附件数据            
            if (currentPhoto.ThreadID <= 0)
            {
                Photos.CreatePicture(currentPhoto, attachment.InputStream);
                TempData["StatusMessageContent"] = "图片创建成功！";
            }
            else
            {
                if (needUpdateAttachment && attachment != null)
                {
                    Photos.UpdatePhoto(currentPhoto, attachment.InputStream);
                    TempData["StatusMessageContent"] = "图片更新成功！";
                }
                else
                {
                    Photos.UpdatePhoto(currentPhoto);
                    TempData["StatusMessageContent"] = "图片更新成功！";
                }
            }

            // Success status is set only after the save call returned, so any exception from it
            // leaves no success message.
            TempData["StatusMessageType"] = 1;

            //是否设置精华
            bool isFeature = false;

            // Marking the photo as featured makes it the cover of its album; it reads ThreadID
            // after the save, so for a new photo it uses whatever the create call left in that
            // field.
            isFeature = Request.Form.Get<bool>("IsFeature", false);
            if (isFeature && currentPhoto.UserCategory != null)
            {
                currentPhoto.UserCategory.FeaturedItemID =
                    currentPhoto.ThreadID;
                PhotoCategoryManager.Instance().UpdateUserCategory(currentPhoto.UserCategory);
            }

            //推荐到圈子
            if (Applications.IsEnabled(ApplicationIDs.Instance().Gallery()))
            {
                string selectedClubs = Request.Form.Get<string>("commendToMyClubs");
                //删除圈子推荐
                PhotoClubCommendManager.Instance().DeleteCommendItemsByItemID(currentPhoto.ThreadID, domainUser.UserID);

                string[] clubIDs = null;
                if (!string.IsNullOrEmpty(selectedClubs))
                {
                    // The field holds a comma-separated list of club ids; each is converted with
                    // Convert.ToInt32, so a non-numeric entry throws at that point.
                    clubIDs = selectedClubs.Split(new char[] { ',' });
                }

                if (clubIDs != null && clubIDs.Length > 0)
                {
                    foreach (var clubID in clubIDs)
                    {
                        if (clubID != null)
                        {
                            // Author, commender and their ids are all the domain owner here,
                            // unlike UpdateCommendClubsForThreadID where the commender is the
                            // signed-in user.
                            DalroNia.Club.ClubApplicationCommend commend =
                            new DalroNia.Club.ClubApplicationCommend();
                            commend.ThreadID = currentPhoto.ThreadID;
                            commend.AuthorUserID = domainUser.UserID;
                            commend.ClubID = Convert.ToInt32(clubID);
                            commend.Author = domainUser.DisplayName;
                            commend.Commender = domainUser.DisplayName;
                            commend.CommenderUserID = domainUser.UserID;
                            commend.Subject = currentPhoto.Subject;

                            PhotoClubCommendManager.Instance().OperateThreadToClub(commend, DataProviderAction.Create);
                        }
                    }
                }


            }
            //标签处理
            var tagIDs = new List<Int32>();

            // Tags arrive as one comma-separated field; blank entries are skipped and each name is
            // trimmed before lookup.
            if (!string.IsNullOrEmpty(Convert.ToString(Request.Form.Get<string>("userTags"))))
            {
                var splitTags = (Convert.ToString(Request.Form.Get<string>("userTags"))).Split(new char[] { ',' });
                if (splitTags != null && splitTags.Length > 0)
                {
                    foreach (var splitTag in splitTags)
                    {
                        if (!string.IsNullOrEmpty(splitTag.Trim()))
                        {
                            // Existing tags are looked up by name within the photo owner's tags;
                            // missing ones are created for that owner.
                            var tag = PhotoTagManager.Instance().GetUserTag(splitTag.Trim(), currentPhoto.OwnerUserID);
                            if (tag == null)
                            {
                                tag = new UserTag();
                                tag.UserID = currentPhoto.OwnerUserID;
                                // New tag names are cut with StringUtils.Trim to length 8 and then
                                // converted for storage; the tag id is kept only if creation
                                // returns a positive result.
                                tag.TagName = StringUtils.Trim(splitTag, 8, string.Empty);
                                tag.TagName = Formatter.ConvertPlainTextForStorage(tag.TagName, false, false);

                                if (PhotoTagManager.Instance().CreateUserTag(tag) > 0)
                                    tagIDs.Add(tag.TagID);
                            }
                            else
                                 tagIDs.Add(tag.TagID);
                        }
                    }

                    // The item's tag set is replaced only when at least one tag id was collected,
                    // so an empty field leaves the photo's existing tags unchanged.
                    if (tagIDs.Count > 0)
                        PhotoTagManager.Instance().UpdateUserTagsOfItem(currentPhoto.ThreadID, tagIDs);
                }
            }

            // Always returns to the edit form for this photo, carrying the status message in
            // TempData.
            return RedirectToAction("EditPhoto",
                               "Photo",
                               new { userDomainName = userDomainName, threadID = currentPhoto.ThreadID });
        }

        /// <summary>
        /// Deletes one photo after ownership check and returns the refreshed management list
        /// directly rather than redirecting.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = true), AcceptVerbs(HttpVerbs.Get)]
        public ActionResult DeletePhoto(int threadID, string userDomainName, int? pageIndex, int? categoryID)
        {
            Photo currentPhoto = Photos.GetPhoto(threadID, false, false, true);
            if (currentPhoto == null)
                throw new ArgumentException(string.Format("{0}图片不存在", threadID));
            ValidateItemOwner(currentPhoto.OwnerUserID);

            Photos.DeletePicture(currentPhoto);
            int newPageIndex = 0;
            // Missing or non-positive page index becomes 0.
            if (pageIndex.HasValue && pageIndex.Value > 0)
                newPageIndex = pageIndex.Value;

            // -1 means "no album"; Control_ManagePhotos only filters on positive ids, so the full
            // list is shown.
            int newCategoryID = -1;
            if (categoryID.HasValue && categoryID.Value > 0)
                newCategoryID = categoryID.Value;

            //删除成功后回到相册管理页面
            return Control_ManagePhotos(userDomainName, newPageIndex, newCategoryID);

        }

        /// <summary>
        /// Deletes all checked photos from the management list; the checkbox group arrives as one
        /// comma-joined form value.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = true), AcceptVerbs(HttpVerbs.Post)]
        public ActionResult DeletePhotos(string userDomainName)
        {
            PhotoSection galleries = GetPhotoSection(userDomainName);
            string photoIDs = Request.Form["PhotoCheckBoxGroup"];
            if (!string.IsNullOrEmpty(photoIDs))
            {
                string[] ids = photoIDs.Split(new char[] { ',' });
                foreach (string id in ids)
                {
                    // int.Parse throws on a non-numeric id; ids of photos that no longer exist are
                    // skipped.
                    Photo currentPhoto = Photos.GetPhoto(int.Parse(id), false, false, true);
                    if (currentPhoto != null)
                    {
                        // Ownership is checked per photo, so a foreign photo stops the loop after
                        // earlier deletions already happened.
                        ValidateItemOwner(currentPhoto.OwnerUserID);
                        Photos.DeletePicture(currentPhoto);
                    }
                }
            }

            //删除成功后回到相册管理页面
            return Control_ManagePhotos(userDomainName, 0, -1);
        }

        /// <summary>
        /// Management page shell; pageIndex and categoryID are handed to the view for its embedded
        /// list.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ManagePhotos(string userDomainName, int? pageIndex, int? categoryID)
        {
            SetPageTitle(userDomainName, "管理图片");

            base.ViewData["pageIndex"] = pageIndex;
            base.ViewData["categoryID"] = categoryID;

            return View("Pages/Photos/ManagePhotos.aspx");
        }

        /// <summary>
        /// Owner management list: includes private photos and tags, 10 per page, optionally limited
        /// to one album.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get), UserDomainAuthorize(RequireOwnerOrAdministrator = true)]
        public ActionResult Control_ManagePhotos(string userDomainName, int? pageIndex, int? categoryID)
        {
            User domainUser = GetCurrentDomainUser(userDomainName);
            PhotoQuery photoQuery = new PhotoQuery();
            photoQuery.OwnerUserID = domainUser.UserID;

            if (categoryID.HasValue && categoryID.Value > 0)
                photoQuery.UserCategoryID = categoryID.Value;
            photoQuery.OnlyPublic = false;
            photoQuery.IncludeTags = true;
            photoQuery.PageSize = 10;
            if (pageIndex.HasValue)
                photoQuery.PageIndex = pageIndex.Value;

            PagingDataSet<Photo> photos = Photos.GetPhotos(photoQuery);

            return PartialView("Controls/Photos/ManagePhotos.ascx", photos);
        }

        /// <summary>
        /// Marks a photo as essential; only content administrators may, enforced by the explicit
        /// check rather than an attribute. Existence is checked before permission, so a missing id
        /// reports "not found" even to non-administrators.
        /// </summary>
        public ActionResult SetEssential(int threadID)
        {
            Photo photo = Photos.GetPhoto(threadID);
            if (photo == null)
                throw new ArgumentException(string.Format("图片：{0}不存在", threadID));
            if (!this.CurrentUser.IsContentAdministrator)
            {
                throw new ArgumentException("只有管理员才有设置精华的权限！");
            }
            photo.IsEssential = true;
            // Returns an empty response, so callers only learn of failure through exceptions.
            Photos.SetEssential(photo);

            return new EmptyResult();
        }

        /// <summary>
        /// Makes the photo the cover of its album; a photo outside any album is rejected and the
        /// owner must match.
        /// </summary>
        public ActionResult SetFeature(int threadID)
        {
            Photo photo = Photos.GetPhoto(threadID);
            if (photo == null)
                throw new ArgumentException(string.Format("图片：{0}不存在", threadID));
            if (photo.UserCategory == null)
            {
                throw new ArgumentException(string.Format("图片：{0}不属于任何相簿", threadID));
            }
            ValidateItemOwner(photo.OwnerUserID);
            photo.UserCategory.FeaturedItemID = photo.ThreadID;
            PhotoCategoryManager.Instance().UpdateUserCategory(photo.UserCategory);

            return new EmptyResult();
        }

        /// <summary>
        /// Clears the essential flag; saved through UpdatePhoto, not SetEssential.
        /// </summary>
        public ActionResult CancelEssential(int threadID)
        {
            Photo photo = Photos.GetPhoto(threadID, false, false, true);
            if (photo == null)
                throw new ArgumentException(string.Format("图片：{0}不存在", threadID));
            if (!this.CurrentUser.IsContentAdministrator)
            {
                throw new ArgumentException("只有管理员才有取消精华的权限！");
            }
            photo.IsEssential = false;
            Photos.UpdatePhoto(photo);

            return new EmptyResult();
        }

        /// <summary>
        /// Pins a photo at the fixed top level; content administrators only, checked after
        /// existence.
        /// </summary>
        public ActionResult SetTop(int threadID)
        {
            Photo photo = Photos.GetPhoto(threadID);
            if (photo == null)
                throw new ArgumentException(string.Format("图片：{0}不存在", threadID));
            if (!this.CurrentUser.IsContentAdministrator)
            {
                throw new ArgumentException("只有管理员才有设置精华的权限！");
            }
            photo.SpecialOrder = setSpecialOrder;//只能置顶1级，所以这里不能动态赋值
            Photos.SetTop(photo);

            return new EmptyResult();
        }

        /// <summary>
        /// Unpins by resetting SpecialOrder to 0, saved through UpdatePhoto; content administrators
        /// only.
        /// </summary>
        public ActionResult CancelTop(int threadID)
        {
            Photo photo = Photos.GetPhoto(threadID, false, false, true);
            if (photo == null)
                throw new ArgumentException(string.Format("图片：{0}不存在", threadID));
            if (!this.CurrentUser.IsContentAdministrator)
            {
                throw new ArgumentException("只有管理员才有设置精华的权限！");
            }
            photo.SpecialOrder = 0;
            Photos.UpdatePhoto(photo);

            return new EmptyResult();
        }

        #region 图片评论
        /// <summary>
        /// Comment list partial for one photo, also supplying remembered name and website for the
        /// anonymous comment form.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get), UserDomainAuthorize(RequireOwnerOrAdministrator = false)]
        public ActionResult Control_PhotoComments(string userDomainName, int threadID, int? pageIndex)
        {
            User domainUser = GetCurrentDomainUser(userDomainName);
            // Called for its existence check; it throws when the owner has no gallery section.
            PhotoSection galleries = GetPhotoSection(userDomainName);
            Photo photo = Photos.GetPhoto(threadID, true, false, true);
            if (photo == null)
                throw new ArgumentException(string.Format("{0}图片不存在", threadID));
            PhotoCommentQuery photoCommentqQuery = new PhotoCommentQuery();
            photoCommentqQuery.ThreadID = photo.ThreadID;
            photoCommentqQuery.EnablePaging = true;
            // 50 comments per page, oldest-to-newest order decided by
            // GalleryCommentsSortBy.DateCreated; ApproveStatus null leaves the approval filter
            // unset.
            if (pageIndex.HasValue)
                photoCommentqQuery.PageIndex = pageIndex.Value;
            photoCommentqQuery.PageSize = 50;
            photoCommentqQuery.ApproveStatus = null;
            photoCommentqQuery.OwnerUserID = domainUser.UserID; ;
            photoCommentqQuery.SortBy = GalleryCommentsSortBy.DateCreated;

            ViewData["currentDomainUser"] = domainUser;
            ViewData["currentUser"] = CurrentUser;
            ViewData["threadID"] = threadID;
            ViewData["currentPhotoSection"] = galleries;
            // Remember-me values come from the visitor's cookie and prefill the form; they are
            // written by CreatePhotoComment.
            UserCookie cookie = new UserCookie(CurrentUser, HttpContext);
            ViewData["rememberMyName"] =
                cookie.GetRememberMeInfor_name();
            ViewData["rememberMyUrl"] =
                cookie.GetRememberMeInfor_url();

            PagingDataSet<PhotoComment> galleryComments = PhotoComments.GetComments(photoCommentqQuery);



            return PartialView("Controls/Photos/PhotoComments.ascx", galleryComments);
        }

        /// <summary>
        /// Posts a comment on a photo: verify-code check for anonymous visitors, required body,
        /// moderation from the gallery setting, author fields by visitor type, then a status
        /// message reflecting audit and approval state. It always re-renders the comment list.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = false), AcceptVerbs(HttpVerbs.Post)]
        public ActionResult CreatePhotoComment(string userDomainName, int threadID, int? pageIndex)
        {
            User domainUser = GetCurrentDomainUser(userDomainName);
            PhotoSection gallleryPhotoSection = PhotoSections.GetSection(domainUser.UserID);
            Photo photo = Photos.GetPhoto(threadID, true, false, true);
            if (photo == null)
                throw new ArgumentException(string.Format("{0}图片不存在", threadID));
            if (CurrentUser.IsAnonymous)
            {
                // Anonymous visitors must type the code stored in their cookie; the input is
                // trimmed and compared ignoring case under the current culture.
                string verifyCode = Globals.GetVerifyCodeFromCookie(Request.Cookies);
                string verifyCodeControlOnWebPage = Request.Form["verifyCode"];
                if (verifyCodeControlOnWebPage != null)
                    verifyCodeControlOnWebPage = verifyCodeControlOnWebPage.Trim();
                if (verifyCodeControlOnWebPage == null || !verifyCodeControlOnWebPage.Equals(verifyCode, StringComparison.CurrentCultureIgnoreCase))
                {
                    TempData["StatusMessageType"] = -1;
                    TempData["StatusMessageContent"] = "验证码填写不正确";
                    // Posted author, website and body are kept in TempData so the re-rendered form
                    // can show them again.
                    if (CurrentUser.IsAnonymous)
                    {
                        TempData["url"] = Request.Form.GetString("url", string.Empty);
                        TempData["author"] = Request.Form.GetString("author", string.Empty);
                    }
                    TempData["body"] = Request.Form.GetString("body", string.Empty);
                    // Returns the comment list directly; the TempData written above is available
                    // to it in the same request.
                    return Control_PhotoComments(userDomainName, threadID, pageIndex);
                }
            }

            PhotoComment photoComment = new PhotoComment();
            photoComment.UserID = CurrentUser.UserID;
            photoComment.OwnerUserID = domainUser.UserID;
            photoComment.ThreadID = photo.ThreadID;
            photoComment.UserID = CurrentUser.UserID;
            photoComment.Body = Request.Form.Get<string>("photoCommentBody", string.Empty);
            // An empty body only sets an error message; no comment is created.
            if (string.IsNullOrEmpty(photoComment.Body))
            {
                TempData["StatusMessageType"] = -1;
                TempData["StatusMessageContent"] = "评论内容不能为空";
            }
            else
            {
                // When the gallery moderates comments, new comments start unapproved and wait for
                // the owner.
                if (gallleryPhotoSection.ModerateComments)
                    photoComment.IsApproved = false;
                else
                    photoComment.IsApproved = true;
                if (CurrentUser.IsAnonymous)
                {
                    photoComment.Author = Request.Form.Get<string>("author", "匿名用户");
                    photoComment.TitleUrl = Formatter.ConvertPlainTextForStorage(Request.Form.Get<string>("commentWebsite", string.Empty), true, true);//TitleUrl
                    if (!string.IsNullOrEmpty(photoComment.TitleUrl))
                        if (!photoComment.TitleUrl.StartsWith("http://"))
                            photoComment.TitleUrl = "http://" + photoComment.TitleUrl;
                    UserCookie cookie = new UserCookie(CurrentUser, HttpContext);
                    // rememberMe > 0 stores HTML-encoded name and website in the cookie; any other
                    // value clears both.
                    if (Request.Form.Get<int>("rememberMe", -1) > 0)
                    {
                        cookie.SaveRememberMeInfor_name(WebUtils.HtmlEncode(photoComment.Author));
                        cookie.SaveRememberMeInfor_url(WebUtils.HtmlEncode(photoComment.TitleUrl));
                    }
                    else
                    {
                        cookie.SaveRememberMeInfor_name(string.Empty);
                        cookie.SaveRememberMeInfor_url(string.Empty);
                    }
                }
                else
                {
                    // Signed-in users are shown by display name and linked to their own gallery
                    // channel home.
                    photoComment.Author = CurrentUser.DisplayName;
                    photoComment.TitleUrl = SiteUrls.Instance().UserChannelHome(photoComment.UserID, UserDomainMenuType.Gallery);
                }

                photoComment = PhotoComments.CreateComment(photoComment);
                // A positive PostID means the comment was stored; otherwise a failure message is
                // shown.
                if (photoComment.PostID > 0)
                {
                    // Passed audit: the message depends on owner moderation. Other audit states
                    // always say administrator review is pending; any state not listed leaves no
                    // message.
                    if (photoComment.AuditingStatus == AuditingStatuses.HasPassed)
                    {
                        if (photoComment.IsApproved)
                        {
                            TempData["StatusMessageType"] = 1;
                            TempData["StatusMessageContent"] = "成功发表评论";
                        }
                        else
                        {
                            TempData["StatusMessageType"] = 1;
                            TempData["StatusMessageContent"] = "评论已发表,需图片所有者审核通过才能显示.";
                        }
                    }
                    else
                    {
                        switch (photoComment.AuditingStatus)
                        {
                            case AuditingStatuses.Disallow:
                            case AuditingStatuses.UnAudited:
                                TempData["StatusMessageType"] = 1;
                                TempData["StatusMessageContent"] = "评论已发表,需管理员审核通过才能显示.";
                                break;
                            case AuditingStatuses.Fail:
                                TempData["StatusMessageType"] = 1;
                                TempData["StatusMessageContent"] = "评论已发表,需管理员审核通过才能显示.";
                                break;
                        }
                    }
                }
                else
                {
                    TempData["StatusMessageType"] = -1;
                    TempData["StatusMessageContent"] = "发表评论失败,请与站点管理员联系.";
                }
            }

            return Control_PhotoComments(userDomainName, threadID, pageIndex);
        }

        /// <summary>
        /// Bulk delete of checked comments on the owner's management list, then re-renders that
        /// list with the same approval filter.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post), UserDomainAuthorize(RequireOwnerOrAdministrator = true)]
        public ActionResult DeletePhotoComments(string userDomainName)
        {
            User domainUser = GetCurrentDomainUser(userDomainName);
            PhotoSection galleries = GetPhotoSection(userDomainName);
            // Drop-down value 0 maps to UnApproved, 1 to Approved, anything else to no filter;
            // int.Parse throws when the field is missing or not numeric.
            int approvalStatus = int.Parse(Request.Form["approveDropDownList"]);
            ApprovalStatuses? approvalStatusQuery;
            approvalStatusQuery = null;
            if (approvalStatus == 0)
                approvalStatusQuery = ApprovalStatuses.UnApproved;
            else if (approvalStatus == 1)
                approvalStatusQuery = ApprovalStatuses.Approved;

            string postIDs = Request.Form["PhotoCommentsCheckBoxGroup"];
            if (!string.IsNullOrEmpty(postIDs))
            {
                string[] ids = postIDs.Split(new char[] { ',' });

                if (ids != null && ids.Length > 0)
                {
                    ArrayList list = new ArrayList();
                    foreach (string id in ids)
                    {
                        // Every entry must parse; ids not above 0 are dropped.
                        int postID = int.Parse(id);

                        if (postID > 0)
                            list.Add(postID);
                    }

                    // The array is sized to all split entries, so slots past the kept ids stay 0;
                    // e.g. "5,0,7" yields [5,7,0].
                    int[] deleteIDs = new int[ids.Length];
                    list.CopyTo(deleteIDs);
                    PhotoComments.DeleteComments(domainUser.UserID, deleteIDs);
                }
            }

            return Control_ManagePhotoComments(userDomainName, 0, approvalStatusQuery);
        }

        /// <summary>
        /// Deletes one comment and re-renders the photo's comment list; ownership is not required
        /// by the attribute here.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = false), AcceptVerbs(HttpVerbs.Get)]
        public ActionResult DeletePhotoComment(string userDomainName, int threadID, int postID, int? pageIndex)
        {
            User domainUser = GetCurrentDomainUser(userDomainName);
            PhotoSection galleries = GetPhotoSection(userDomainName);

            PhotoComments.DeleteComment(domainUser.UserID, postID, true);
            return Control_PhotoComments(userDomainName, threadID, pageIndex);
        }

        /// <summary>
        /// Bulk approve or unapprove checked comments, using the gallery section's owner id, then
        /// re-renders the management list with the chosen filter.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post), UserDomainAuthorize(RequireOwnerOrAdministrator = true)]
        public ActionResult SetPhotoCommentsApproveStatus(string userDomainName, bool isApproved)
        {
            PhotoSection galleries = GetPhotoSection(userDomainName);
            // Same 0/1/other mapping as DeletePhotoComments.
            int approvalStatus = int.Parse(Request.Form["approveDropDownList"]);
            ApprovalStatuses? approvalStatusQuery = null;
            if (approvalStatus == 0)
                approvalStatusQuery = ApprovalStatuses.UnApproved;
            else if (approvalStatus == 1)
                approvalStatusQuery = ApprovalStatuses.Approved;

            string postIDs = Request.Form["PhotoCommentsCheckBoxGroup"];
            if (!string.IsNullOrEmpty(postIDs))
            {
                string[] ids = postIDs.Split(new char[] { ',' });

                if (ids != null && ids.Length > 0)
                {
                    ArrayList list = new ArrayList();
                    foreach (string id in ids)
                    {
                        int postID = int.Parse(id);

                        if (postID > 0)
                            list.Add(postID);
                    }


                    // Sized to all split entries, so ids dropped as non-positive leave trailing
                    // zeros.
                    int[] apporveIDs = new int[ids.Length];
                    list.CopyTo(apporveIDs);
                    PhotoComments.ApproveComments(galleries.OwnerUserID, apporveIDs, isApproved);
                }
            }

            return Control_ManagePhotoComments(userDomainName, 0, approvalStatusQuery);
        }

        /// <summary>
        /// Sets one comment's approval from a link on the photo page, after checking that the
        /// comment exists.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get), UserDomainAuthorize(RequireOwnerOrAdministrator = true)]
        public ActionResult SetPhotoCommentApproveStatus(string userDomainName, int threadID, int postID, bool isApproved, int? pageIndex)
        {
            User domainUser = GetCurrentDomainUser(userDomainName);
            PhotoComment photoComment = PhotoComments.GetComment(postID, false);
            if (photoComment == null)
                throw new ArgumentException(string.Format("图片评论：{0}不存在", postID));
            PhotoComments.ApproveComment(domainUser.UserID, postID, isApproved, true);

            return Control_PhotoComments(userDomainName, threadID, pageIndex);
        }

        /// <summary>
        /// Approves one comment after checking it exists and belongs to the caller's items; always
        /// approves, never revokes.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = true), AcceptVerbs(HttpVerbs.Post)]
        public ActionResult ApproveThePhotoComment(string userDomainName, int threadID, int postID, int? pageIndex)
        {
            User domainUser = GetCurrentDomainUser(userDomainName);
            PhotoComment photoComment = PhotoComments.GetComment(postID, false);
            if (photoComment == null)
                throw new ArgumentException(string.Format("图片评论：{0}不存在", postID));
            ValidateItemOwner(photoComment.OwnerUserID);
            PhotoSection galleries = GetPhotoSection(userDomainName);
            PhotoComments.ApproveComment(domainUser.UserID, postID, true, true);

            return Control_PhotoComments(userDomainName, threadID, pageIndex);
        }

        /// <summary>
        /// Management page shell; pageIndex and approval filter are passed to the view.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ManagePhotoComments(string userDomainName, int? pageIndex, ApprovalStatuses? approvalStatus)
        {
            SetPageTitle(userDomainName, "管理图片评论");

            base.ViewData["pageIndex"] = pageIndex;
            base.ViewData["approvalStatus"] = approvalStatus;

            return View("Pages/Photos/ManagePhotoComments.aspx");
        }

        /// <summary>
        /// Switches the management list's approval filter from the posted drop-down.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post), UserDomainAuthorize(RequireOwnerOrAdministrator = true)]
        public ActionResult ManagePhotoCommentsByApprovalStatus(string userDomainName, int? pageIndex)
        {
            this.SetPageTitle(userDomainName, "管理图片评论");

            int approvalStatus = int.Parse(Request.Form["approveDropDownList"]);
            ApprovalStatuses approvalStatusQuery = ApprovalStatuses.Approved;
            // 0 gives UnApproved, 1 Approved; any other number, e.g. 2, shows all comments via a
            // null filter.
            if (approvalStatus == 0)
                approvalStatusQuery = ApprovalStatuses.UnApproved;
            else if (approvalStatus == 1)
                approvalStatusQuery = ApprovalStatuses.Approved;
            else
                return Control_ManagePhotoComments(userDomainName, pageIndex, null);

            return Control_ManagePhotoComments(userDomainName, pageIndex, approvalStatusQuery);
        }

        /// <summary>
        /// Owner's comment management list, 20 per page, filtered by approval state only when one
        /// is given.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = true), AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ManagePhotoComments(string userDomainName, int? pageIndex, ApprovalStatuses? approvalStatus)
        {
            User domainUser = GetCurrentDomainUser(userDomainName);

            PhotoCommentQuery photoCommentqQuery = new PhotoCommentQuery();

            photoCommentqQuery.OwnerUserID = domainUser.UserID;
            if (approvalStatus.HasValue)
                photoCommentqQuery.ApproveStatus = approvalStatus;
            photoCommentqQuery.PageSize = 20;
            if (pageIndex.HasValue)
                photoCommentqQuery.PageIndex = pageIndex.Value;

            PagingDataSet<PhotoComment> galleryComments = PhotoComments.GetComments(photoCommentqQuery);
            base.ViewData["ApprovalStatus"] = approvalStatus;
            return PartialView("Controls/Photos/ManagePhotoComments.ascx", galleryComments);
        }
        #endregion

        #region 设置
        /// <summary>
        /// Settings form for the owner's gallery section; the section is the model.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get), UserDomainAuthorize(RequireOwnerOrAdministrator = true)]
        public ActionResult ManageGallerySettings(string userDomainName)
        {
            PhotoSection photoSection = GetPhotoSection(userDomainName);


            SetPageTitle(userDomainName, "管理相册设置");

            return View("Pages/Photos/ManageGallerySettings.aspx", string.Empty, photoSection);
        }

        /// <summary>
        /// Saves gallery name, description and comment options, then redirects back to the settings
        /// form.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = true), AcceptVerbs(HttpVerbs.Post)]
        public ActionResult UpdateGallerySettings(string userDomainName)
        {
            PhotoSection photoSection = GetPhotoSection(userDomainName);
            // A missing name field falls back to the localized default gallery menu name; a posted
            // blank name fails the check below.
            photoSection.SectionName =
                Request.Form.Get<string>("GalleryName",
                                  DalroNia.Common.ResourceManager.GetString("UserDomainMenu_Gallery")).Trim();
            // Blank name: only the failure status is set and nothing is saved.
            if (string.IsNullOrEmpty(photoSection.SectionName))
            {
                TempData["StatusMessageType"] = -1;
            }
            else
            {
                photoSection.Description = Formatter.ConvertPlainTextForStorage(Request.Form["Description"], true, true);
                // Each option is on only for the exact strings "true" or "True".
                if (Request.Form["EnableComment"] == "true" || Request.Form["EnableComment"] == "True")
                    photoSection.EnableComments = true;
                else
                    photoSection.EnableComments = false;
                if (Request.Form["EnableAnonymousComment"] == "true" || Request.Form["EnableAnonymousComment"] == "True")
                    photoSection.EnableAnonymousPosting = true;
                else
                    photoSection.EnableAnonymousPosting = false;
                if (Request.Form["ModerateComments"] == "true" || Request.Form["ModerateComments"] == "True")
                    photoSection.ModerateComments = true;
                else
                    photoSection.ModerateComments = false;

                PhotoSections.UpdateSection(photoSection);

                TempData["StatusMessageType"] = 1;
            }

            return RedirectToAction("ManageGallerySettings", "Photo", new { userDomainName = userDomainName });
        }

        #endregion

        #region  相册分类

        /// <summary>
        /// Album list for the gallery sidebar with a heading that names the owner from the viewer's
        /// point of view and changes wording when an album is already selected.
        /// </summary>
        [UserVisitAndUserDomainHitTime,
        AcceptVerbs(HttpVerbs.Get),
        UserDomainAuthorize(RequireOwnerOrAdministrator = false)]
        public ActionResult Control_ListPhotoCategories(string userDomainName, int? currentCategoryID, int? listPhotoCategoryCount)
        {
            User currentDomainUser = GetCurrentDomainUser(userDomainName);
            PhotoSection galleries = GetPhotoSection(userDomainName);

            // Each render counts as a hit on the owner's gallery section.
            this.AddWebCount(typeof(PhotoSectionCounter), currentDomainUser.UserID);

            bool isManager = false;
            string ownerString = string.Empty;
            List<UserCategory> categories = null;
            UserCategory currentCategory = null;


            // Categories and title are only filled for a real, non-anonymous domain user;
            // otherwise the partial gets a null model.
            if (currentDomainUser != null && !currentDomainUser.IsAnonymous)
            {
                // The owner sees a first-person pronoun; other viewers see a third-person one
                // chosen by the owner's gender, female distinct, not-set and unknown sharing the
                // male form.
                if (IsUserDomainOwner(userDomainName))
                    ownerString = "我";
                else
                {
                    // The cast assumes the domain user is a PersonUser; any other user type raises
                    // InvalidCastException.
                    switch (((PersonUser)currentDomainUser).Gender)
                    {
                        case Genders.Male:
                        case Genders.NotSet:
                            ownerString = "他";
                            break;
                        case Genders.Female:
                            ownerString = "她";
                            break;
                        default:
                            ownerString = "他";
                            break;
                    }
                }

                string title = "的相簿";
                // A positive current album id switches the heading to the "other albums" wording.
                if (currentCategoryID.HasValue
                    && (currentCategoryID.Value > 0))
                {
                    title = "的其他相簿";
                }
                ViewData["title"] = ownerString + title;


                categories = PhotoCategoryManager.Instance().GetUserCategories(currentDomainUser.UserID);

                if (currentCategoryID.HasValue && currentCategoryID.Value > 0)
                {
                    currentCategory = PhotoCategoryManager.Instance().GetUserCategory(currentCategoryID.Value);
                }
            }

            // Manager test compares user ids directly here instead of using IsUserDomainOwner.
            if (CurrentUser.IsContentAdministrator || CurrentUser.UserID == currentDomainUser.UserID)
            {
                isManager = true;
            }

            // Default of 10 albums when the caller gives no count.
            int listPhotoCategoryNum = listPhotoCategoryCount.HasValue ? listPhotoCategoryCount.Value : 10;
            ViewData["listPhotoCategoryCount"] = listPhotoCategoryNum;

            ViewData["isManager"] = isManager;
            ViewData["userDomainName"] = userDomainName;
            ViewData["currentCategory"] = currentCategory;

            return PartialView("Controls/Photos/ListPhotoCategories.ascx", categories);
        }

        /// <summary>
        /// Up to the first 10 albums for the home-page block.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = false), AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ListPhotoCategoriesBlock(string userDomainName)
        {
            User currentDomainUser = GetCurrentDomainUser(userDomainName);
            List<UserCategory> categories = new List<UserCategory>();
            categories = PhotoCategoryManager.Instance().GetUserCategories(currentDomainUser.UserID);

            //只取前10条分类
            if (categories.Count > 10)
            {
                // Removes everything from index 10 on, e.g. 14 albums lose the last 4.
                categories.RemoveRange(10, categories.Count - 10);
            }
            return this.PartialView("Controls/Photos/ListPhotoCategoriesBlock.ascx", categories);
        }

        /// <summary>
        /// Action links for one album; manager is decided by comparing user names rather than ids.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = false), AcceptVerbs(HttpVerbs.Get),
        UserVisitAndUserDomainHitTime]
        public ActionResult Control_GalleryCategoryAction(string userDomainName, int categoryID)
        {
            User currentDomainUser = GetCurrentDomainUser(userDomainName);
            PhotoSection galleries = GetPhotoSection(userDomainName);
            UserCategory currentCategory = PhotoCategoryManager.Instance().GetUserCategory(categoryID);

            this.AddWebCount(typeof(PhotoSectionCounter), currentDomainUser.UserID);

            bool isManager = false;
            if (CurrentUser.UserName == currentDomainUser.UserName || CurrentUser.IsContentAdministrator)
                isManager = true;
            ViewData["manager"] = isManager;
            return this.PartialView("Controls/Photos/GalleryCategoryAction.ascx", currentCategory);
        }

        /// <summary>
        /// Album drop-down partial; the current id is 0 when missing or not positive so no option
        /// is preselected.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = false), AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_GalleryCategoryDropdownList(string userDomainName, int? currentCategoryID, string controlName, string cssClass)
        {
            User currentDomainUser = GetCurrentDomainUser(userDomainName);
            List<UserCategory> categories = PhotoCategoryManager.Instance().GetUserCategories(currentDomainUser.UserID);
            if (currentCategoryID.HasValue && currentCategoryID.Value > 0)
            {
                ViewData["currentCategoryID"] = currentCategoryID.Value;
            }
            else
                ViewData["currentCategoryID"] = 0;
            ViewData["controlName"] = controlName;
            ViewData["cssClass"] = cssClass;
            return this.PartialView("Controls/Photos/GalleryCategoryDropdownList.ascx", categories);
        }

        /// <summary>
        /// Form for a new album; rendered with View although the target is a user control.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = true), AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_NewPhotoUserCategory(string userDomainName)
        {
            this.SetPageTitle(userDomainName, "新建相簿");
            return View("Controls/Photos/NewPhotoUserCategory.ascx");
        }

        /// <summary>
        /// Album edit form: checks existence and ownership, then loads all of the album's photos
        /// newest first for the form.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = true), AcceptVerbs(HttpVerbs.Get)]
        public ActionResult EditPhotoCategory(string userDomainName, int categoryID)
        {
            PhotoSection galleries = GetPhotoSection(userDomainName);
            UserCategory category = PhotoCategoryManager.Instance().GetUserCategory(categoryID);
            if (category == null)
                throw new ArgumentException(string.Format("{0}相簿不存在", categoryID));
            ValidateItemOwner(category.UserID);
            SetPageTitle(userDomainName, "编辑相簿");

            // Paging is disabled, so the form gets every photo of the album.
            PhotoQuery photoQuery = new PhotoQuery();
            photoQuery.OwnerUserID = galleries.OwnerUserID;
            photoQuery.UserCategoryID = categoryID;
            photoQuery.EnablePaging = false;
            photoQuery.SortBy = PhotoSortBy.CreatedDate;
            photoQuery.SortOrder = SortOrder.Descending;
            PagingDataSet<Photo> photos = Photos.GetPhotos(photoQuery);

            ViewData["categoryPhotos"] = photos;
            return View("Pages/Photos/EditPhotoCategory.aspx", string.Empty, category);
        }

        /// <summary>
        /// Creates an album from the form and redirects back to the new-album form, reporting
        /// success or failure in TempData.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = true), AcceptVerbs(HttpVerbs.Post)]
        public ActionResult CreatePhotoUserCategory(string userDomainName)
        {
            User currentDomainUser = GetCurrentDomainUser(userDomainName);
            PhotoSection galleries = GetPhotoSection(userDomainName);
            UserCategory newCategory = new UserCategory();
            newCategory.UserID = currentDomainUser.UserID;
            // Name is cut with TrimHtml to 20 and trimmed; an empty result fails without saving.
            newCategory.CategoryName = HtmlUtils.TrimHtml(Request.Form.GetString("userCategoryName", string.Empty), 20).Trim();
            if (!string.IsNullOrEmpty(newCategory.CategoryName))
            {
                newCategory.DisplayOrder = Request.Form.GetInt("userCategoryOrder", 0);
                newCategory.Description = Request.Form.Get<string>("userCategoryDescription", string.Empty);
                // Description is cut to 2000.
                newCategory.Description = HtmlUtils.TrimHtml(newCategory.Description, 2000);
                newCategory.DateCreated = DateTime.Now;

                try
                {
                    PhotoCategoryManager.Instance().CreateUserCategory(newCategory);
                    TempData["StatusMessageType"] = 1;
                    //将新创建的相册ID，通过tempdata传到相册下拉框中，使新创建的相册处于选中状态
                    TempData["currentCategoryIDInDropDownlist"] = newCategory.CategoryID;
                }
                catch (PRIBENIXException spe)
                {
                    if (spe.ExceptionType == ExceptionType.InvalidCategoryName)
                    {
                        TempData["StatusMessageType"] = -1;
                        TempData["StatusMessageContent"] = "您填写的相簿名称已经存在，请尝试其他名称";
                    }
                    else
                    {
                        TempData["StatusMessageType"] = -1;
                        TempData["StatusMessageContent"] = "创建相簿时发生未知错误，请重试";
                    }
                }
            }
            else
            {
                TempData["StatusMessageType"] = -1;
                TempData["StatusMessageContent"] = "请填写分类名称";
            }

            return RedirectToAction("Control_NewPhotoUserCategory", new { userDomainName = userDomainName });

        }

        /// <summary>
        /// Saves album name, order, description and cover, then returns to the album edit form.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = true), AcceptVerbs(HttpVerbs.Post)]
        public ActionResult UpdatePhotoCategory(string userDomainName, int categoryID)
        {
            PhotoSection galleries = GetPhotoSection(userDomainName);

            UserCategory category = PhotoCategoryManager.Instance().GetUserCategory(categoryID);

            if (category == null)
                throw new ArgumentException(string.Format("{0}相簿不存在", categoryID));

            ValidateItemOwner(category.UserID);

            // Trimmed first and cut to 20 after, so the cut text is not trimmed again.
            category.CategoryName =
                Request.Form.Get<string>("CategoryName", string.Empty).Trim();
            category.CategoryName =
                HtmlUtils.TrimHtml(category.CategoryName, 20);
            category.DisplayOrder =
                Request.Form.Get<int>("userCategoryOrder", 0);

            // Blank name sets only the failure status; nothing is saved.
            if (string.IsNullOrEmpty(category.CategoryName))
            {
                TempData["StatusMessageType"] = -1;
            }
            else
            {
                category.Description =
                    Request.Form.Get<string>("Description", string.Empty);
                category.Description = HtmlUtils.TrimHtml(category.Description, 2000);
                // Cover photo id comes from the form's photo drop-down; 0 when not posted.
                category.FeaturedItemID =
                    Request.Form.Get<int>("photosDropdownList", 0);

                try
                {
                    PhotoCategoryManager.Instance().UpdateUserCategory(category);
                    TempData["StatusMessageType"] = 1;
                }
                catch (PRIBENIXException spe)
                {
                    if (spe.ExceptionType == ExceptionType.InvalidCategoryName)
                    {
                        throw new ArgumentException("您填写的相簿名称已经存在，请尝试其他名称");
                    }
                    else
                    {
                        throw new ArgumentException("更新相簿时发生未知错误，请重试");
                    }
                }
            }

            return RedirectToAction("EditPhotoCategory",
                                "Photo",
                                new { userDomainName = userDomainName, categoryID = categoryID });
        }

        /// <summary>
        /// Deletes an album after ownership check and returns the refreshed album list partial
        /// directly.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = true), AcceptVerbs(HttpVerbs.Get)]
        public ActionResult DeletePhotoCategory(string userDomainName, int categoryID)
        {
            User currentDomainUser = GetCurrentDomainUser(userDomainName);
            PhotoSection galleries = GetPhotoSection(userDomainName);

            UserCategory photoCategory = PhotoCategoryManager.Instance().GetUserCategory(categoryID);
            if (photoCategory == null)
                throw new ArgumentException(string.Format("用户分类：{0}不存在", categoryID));
            ValidateItemOwner(photoCategory.UserID);

            PhotoCategoryManager.Instance().DeleteUserCategory(categoryID, currentDomainUser.UserID);
            return Control_ListAllPhotoCategories(userDomainName);
        }

        /// <summary>
        /// Page listing all of a user's albums; the title uses the owner's display name.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ListAllPhotoCategories(string userDomainName)
        {
            User currentDomainUser = GetCurrentDomainUser(userDomainName);
            SetPageTitle(userDomainName, string.Format("{0}所有相簿", currentDomainUser.DisplayName));

            ViewData["currentDomainUser"] = currentDomainUser;

            return base.View("Pages/Photos/ListAllPhotoCategories.aspx");
        }

        /// <summary>
        /// Partial with all albums and a manager flag; the albums are copied into a new list before
        /// rendering.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get),
        UserDomainAuthorize(RequireOwnerOrAdministrator = false)]
        public ActionResult Control_ListAllPhotoCategories(string userDomainName)
        {
            User currentDomainUser = GetCurrentDomainUser(userDomainName);
            PhotoSection photoSection = GetPhotoSection(userDomainName);
            List<UserCategory> userCategories = PhotoCategoryManager.Instance().GetUserCategories(currentDomainUser.UserID);

            List<UserCategory> categories = new List<UserCategory>();

            foreach (var item in userCategories)
            {
               categories.Add(item);
            }

            bool isManager = false;

            if (IsUserDomainOwner(userDomainName) || this.CurrentUser.IsContentAdministrator)
                isManager = true;

            ViewData["isManager"] = isManager;

            return PartialView("Controls/Photos/ListAllPhotoCategories.ascx", categories);
        }
        #endregion

        #region 图片标签

        /// <summary>
        /// Read-only list of the owner's photo tags.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = false), AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ListPhotoUserTags(string userDomainName)
        {
            User currentDomainUser = GetCurrentDomainUser(userDomainName);
            List<UserTag> tags = PhotoTagManager.Instance().GetUserTags(currentDomainUser.UserID);
            return this.PartialView("Controls/Photos/ListPhotoUserTags.ascx", tags);
        }

        /// <summary>
        /// Tag management page shell.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ManagePhotoUserTags(string userDomainName)
        {
            this.SetPageTitle(userDomainName, "管理图片标签");

            ViewData["userDomainName"] = userDomainName;

            return View("Pages/Photos/ManagePhotoUserTags.aspx");
        }

        /// <summary>
        /// Tag management list for the owner.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = true), AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ManagePhotoUserTags(string userDomainName)
        {
            User currentDomainUser = GetCurrentDomainUser(userDomainName);
            List<UserTag> tags = PhotoTagManager.Instance().GetUserTags(currentDomainUser.UserID);
            return PartialView("Controls/Photos/ManagePhotoUserTags.ascx", tags);
        }

        /// <summary>
        /// Tag edit form: loads and ownership-checks an existing tag, or gives an empty one for
        /// creation.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = true), AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_EditPhotoUserTag(string userDomainName, int? tagID)
        {
            User currentDomainUser = GetCurrentDomainUser(userDomainName);
            UserTag tag = new UserTag();
            if (tagID.HasValue && tagID.Value > 0)
            {
                tag =
                    PhotoTagManager.Instance().GetUserTag(tagID.Value, currentDomainUser.UserID);
                if (tag == null)
                    throw new ArgumentException(
                        string.Format("用户标签：{0}不存在", tagID.Value));
                ValidateItemOwner(tag.UserID);
            }
            // Despite the key name this holds the User object, not the name string.
            ViewData["userDomainName"] = currentDomainUser;
            return PartialView("Controls/Photos/EditPhotoUserTag.ascx", tag);
        }

        /// <summary>
        /// Updates one tag when a positive tagID is given, otherwise creates one tag per name in
        /// the posted field; redirects back to the tag edit form.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = true), AcceptVerbs(HttpVerbs.Post)]
        public ActionResult CreateUpdatePhotoUserTag(string userDomainName, int? tagID)
        {
            User currentDomainUser = GetCurrentDomainUser(userDomainName);
            UserTag tag = null;

            if (tagID.HasValue && tagID.Value > 0)
            {
                // A positive id that matches no tag of this owner silently does nothing.
                tag = PhotoTagManager.Instance().GetUserTag(tagID.Value, currentDomainUser.UserID);
                if (tag != null)
                {
                    ValidateItemOwner(tag.UserID);

                    // Updated names are cut with StringUtils.Trim to 30 and trimmed; blank results
                    // are rejected with a message.
                    tag.TagName =
                        StringUtils.Trim(Request.Form["photoTagName"].ToString(),
                                         30, string.Empty).Trim();
                    if (string.IsNullOrEmpty(tag.TagName))
                    {
                        TempData["StatusMessageType"] = -1;
                        TempData["StatusMessageContent"] = "请填写标签名称";
                    }
                    else
                    {
                        PhotoTagManager.Instance().UpdateUserTag(tag);
                        TempData["StatusMessageType"] = 1;
                    }
                }
            }
            else
            {
                //新增
                string[] tagNames = Request.Form["photoTagName"].Split(UserTagManager.SplitCharacters, StringSplitOptions.RemoveEmptyEntries);
                if (tagNames != null && tagNames.Length > 0)
                {
                    foreach (var item in tagNames)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            tag = new UserTag();
                            tag.UserID = currentDomainUser.UserID;
                            tag.TagName =
                                HtmlUtils.TrimHtml(item, 8).Trim();
                            PhotoTagManager.Instance().CreateUserTag(tag);
                            // Success status is set after each creation attempt; no failure
                            // message is written on this path.
                            TempData["StatusMessageType"] = 1;
                        }
                    }
                }
            }

            if (tag == null)
            {
                tag = new UserTag();
            }
            // Redirect keeps the original tagID, so after creation the form comes back empty.
            return RedirectToAction("Control_EditPhotoUserTag", new { userDomainName = userDomainName, tagID = tagID });
        }

        /// <summary>
        /// Deletes one tag after existence and ownership checks, then re-renders the tag management
        /// list.
        /// </summary>
        [UserDomainAuthorize(RequireOwnerOrAdministrator = true), AcceptVerbs(HttpVerbs.Get)]
        public ActionResult DeletePhotoUserTag(string userDomainName, int tagID)
        {
            User currentDomainUser = GetCurrentDomainUser(userDomainName);
            UserTag tag = PhotoTagManager.Instance().GetUserTag(tagID, currentDomainUser.UserID);
            if (tag == null)
                throw new ArgumentException(string.Format("用户标签：{0}不存在", tagID));
            ValidateItemOwner(tag.UserID);
            PhotoTagManager.Instance().DeleteUserTag(tagID, currentDomainUser.UserID);
            return Control_ManagePhotoUserTags(userDomainName);

        }

        #endregion

        /// <summary>
        /// Tag auto-complete: returns up to 20 site tag names matching the "tag" parameter as a
        /// JSON array, allowed over GET.
        /// </summary>
        public ActionResult GetSiteTagsJosn()
        {
            // Request.Params covers query string and form among other sources; a missing value
            // means an empty string.
            string query = Request.Params.GetString("tag", string.Empty);
            Int32 pageCount = 20;

            JsonResult json = new JsonResult { JsonRequestBehavior = JsonRequestBehavior.AllowGet };

            // Empty input leaves Data null, so JsonResult writes an empty body.
            if (!string.IsNullOrEmpty(query))
            {
                SiteTagQuery queryModel = new SiteTagQuery();
                // Sorted by tag name descending with paging off and PageSize 20.
                queryModel.SortBy = SiteTagsSortBy.TagName;
                queryModel.SortOrder = SortOrder.Descending;
                queryModel.TagNameFilter = query;
                queryModel.EnablePaging = false;
                queryModel.PageSize = pageCount;

                PagingDataSet<SiteTag> tags = PhotoTagManager.Instance().GetSiteTags(queryModel);
                // Copies only the names, so the JSON is a flat string array.
                string[] tagNames = new string[tags.Records.Count];

                for (int i = 0; i < tagNames.Length; i++)
                {
                    tagNames[i] = tags.Records[i].TagName;
                }

                json.Data = tagNames;
            }

            return json;
        }

        #region 侧栏菜单

        /// <summary>
        /// Gallery sidebar menu; passes manager and administrator flags separately so the menu can
        /// show owner and admin items independently.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_GalleryMenu(string userDomainName)
        {
            User domainUser = GetCurrentDomainUser(userDomainName);

            bool isManager = false;
            if (IsUserDomainOwner(userDomainName) || this.CurrentUser.IsContentAdministrator)
                isManager = true;

            bool isAdministrator = false;
            if (CurrentUser.IsContentAdministrator)
                isAdministrator = true;

            ViewData["isAdministrator"] = isAdministrator;
            ViewData["isManager"] = isManager;
            ViewData["currentDomainUserID"] = domainUser.UserID;
                return PartialView("Controls/Photos/GalleryMenu.ascx", userDomainName);
        }

        #endregion

        #region 圈子推荐

        /// <summary>
        /// Clubs the domain owner belongs to, plus the ids of clubs this photo is already
        /// recommended to by the owner, for the checkbox list on the edit form.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get), UserDomainAuthorize(RequireOwnerOrAdministrator = false)]
        public ActionResult Control_ListMyClubs(string userDomainName, int? threadID, string controlName)
        {
            User domainUser = GetCurrentDomainUser(userDomainName);

            int currentUserID = domainUser.UserID;

            ClubQuery clubQuery = new ClubQuery();
            clubQuery.ActorUserID = currentUserID;

            PagingDataSet<DalroNia.Club.Club> clubs = Clubs.GetClubs(clubQuery);

            // Already-recommended ids are looked up only for an existing photo; otherwise the view
            // gets no commendClubIDs entry.
            if (threadID.HasValue && threadID.Value > 0)
            {
                Photo currentPhoto = Photos.GetPhoto(threadID.Value, true, false, true);
                if (currentPhoto != null)
                {
                    //查询已经推荐的ClubsIDs
                    ClubApplicationCommendQuery query = new ClubApplicationCommendQuery();
                    // Only recommendations that passed auditing count as already recommended.
                    query.AuditingStatus = AuditingStatuses.HasPassed;
                    query.ThreadID = threadID.Value;
                    query.CommenderUserID = currentUserID;
                    PagingDataSet<ClubApplicationCommend> commendClubs =
                        PhotoClubCommendManager.Instance().GetCommendedThreads(query, true);

                    List<int> commendClubIDs = new List<int>();

                    foreach (var commendClub in commendClubs.Records)
                    {
                        if (commendClub != null)
                        {
                            commendClubIDs.Add(commendClub.ClubID);
                        }
                    }

                    ViewData["commendClubIDs"] = commendClubIDs;
                }
            }

            ViewData["controlName"] = controlName;
            return this.PartialView("Controls/Photos/ListMyClubs.ascx", clubs);
        }

        /// <summary>
        /// Same club picker for the signed-in visitor instead of the owner; anonymous visitors are
        /// refused and a missing photo throws.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get), UserDomainAuthorize(RequireOwnerOrAdministrator = false)]
        public ActionResult Control_ListCurrentUserClubs(int threadID)
        {
            ClubQuery query = new ClubQuery();
            if (this.CurrentUser.IsAnonymous)
            {
                throw new DalroNia.Common.PRIBENIXException(ExceptionType.NoPermission);
            }

            query.ActorUserID = this.CurrentUser.UserID;
            PagingDataSet<DalroNia.Club.Club> clubs = Clubs.GetClubs(query);

            Photo currentPhoto = Photos.GetPhoto(threadID, false, false, true);

            if (currentPhoto != null)
            {
                //查询已经推荐的ClubsIDs
                ClubApplicationCommendQuery commendQuery = new ClubApplicationCommendQuery();
                commendQuery.AuditingStatus = AuditingStatuses.HasPassed;
                commendQuery.ThreadID = threadID;
                commendQuery.CommenderUserID = this.CurrentUser.UserID;
                PagingDataSet<ClubApplicationCommend> commendClubs =
                    PhotoClubCommendManager.Instance().GetCommendedThreads(commendQuery, true);

                List<int> commendClubIDs = new List<int>();

                foreach (var commendClub in commendClubs.Records)
                {
                    if (commendClub != null)
                    {
                        commendClubIDs.Add(commendClub.ClubID);
                    }
                }
                this.ViewData["commendClubIDs"] = commendClubIDs;
            }
            else
            {
                throw new ArgumentException((string.Format("推荐到圈子的图片:{0},不存在", threadID)));
            }

            this.ViewData["threadID"] = threadID;
            return this.PartialView("Controls/Photos/ListCurrentUserClubs.ascx", clubs);
        }

        /// <summary>
        /// Replaces the signed-in visitor's club recommendations for a photo with the posted
        /// selection; returns an empty response.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post), UserDomainAuthorize(RequireOwnerOrAdministrator = false)]
        public ActionResult UpdateCommendClubsForThreadID(int threadID)
        {
            if (this.CurrentUser.IsAnonymous)
            {
                throw new DalroNia.Common.PRIBENIXException(ExceptionType.NoPermission);
            }

            string clubIDString = Request.Form.Get<string>("selectedClubIDs", string.Empty);

            Photo currentPhoto = Photos.GetPhoto(threadID, false, false, true);
            if (currentPhoto == null)
                throw new ArgumentException(string.Format("{0}图片不存在", threadID));

            // All of this visitor's existing recommendations for the photo are removed before the
            // new list is parsed, so an empty selection clears them.
            PhotoClubCommendManager.Instance().DeleteCommendItemsByItemID(threadID, this.CurrentUser.UserID);

            if (!string.IsNullOrEmpty(clubIDString))
            {
                List<Int32> clubIDs = new List<int>();
                // Every entry is converted with Convert.ToInt32; an empty entry, for example after
                // a trailing comma, throws FormatException after the deletion has already
                // happened.
                string[] clubIDStrings = clubIDString.Split(new char[] { ',' });
                if (clubIDStrings.Length > 0)
                {
                    foreach (string idStr in clubIDStrings)
                    {
                        clubIDs.Add(Convert.ToInt32(idStr));
                    }
                }

                if (clubIDs.Count > 0)
                {
                    foreach (int clubID in clubIDs)
                    {
                        DalroNia.Club.ClubApplicationCommend commend =
                            new DalroNia.Club.ClubApplicationCommend();
                        // Author fields come from the photo; commender fields from the signed-in
                        // visitor.
                        commend.ThreadID = threadID;
                        commend.AuthorUserID = currentPhoto.OwnerUserID;
                        commend.ClubID = clubID;
                        commend.Author = currentPhoto.Author;
                        commend.Commender = this.CurrentUser.DisplayName;
                        commend.CommenderUserID = this.CurrentUser.UserID;
                        commend.Subject = currentPhoto.Subject;

                        PhotoClubCommendManager.Instance().OperateThreadToClub(commend, DataProviderAction.Create);
                    }
                }
            }
            return new EmptyResult();
        }

        #endregion

        #region 辅助
        /// <summary>
        /// Builds the HTML for a sort drop-down whose options encode "SortField_Direction", e.g.
        /// "CreatedDate_Descending", and whose change handler calls photosSortOnChange with the
        /// chosen value and handleUrl.
        /// </summary>
        public static string SortPhotosDropDownList(string userDomainName, string controlName, string cssClass, string handleUrl,string regionForShow)
        {
            User user = Users.GetUser(userDomainName);
            PhotoSection galleries = PhotoSections.GetSection(user.UserID);
            // A user without a gallery section makes the helper throw rather than render.
            if (galleries == null)
                throw new ArgumentException(String.Format("{0}用户相册不存在", userDomainName));
            StringBuilder s = new StringBuilder();

            // handleUrl is inserted unquoted as the second JavaScript argument, so the caller must
            // pass it as a ready JavaScript expression, e.g. a quoted string.
            s.AppendFormat("<select onchange=\"photosSortOnChange(this.options[this.options.selectedIndex].value,{2})\" name=\"{0}\" id=\"{0}\" class=\"{1}\">",
                controlName, cssClass, handleUrl);
            s.AppendFormat("<option value=\"{0}\">发布日期 (降序)</option> ", PhotoSortBy.CreatedDate.ToString() + "_" + SortOrder.Descending.ToString());
            s.AppendFormat("<option value=\"{0}\">发布日期 (升序)</option> ", PhotoSortBy.CreatedDate.ToString() + "_" + SortOrder.Ascending.ToString());

            s.AppendFormat("<option value=\"{0}\">浏览次数 (降序)</option> ", PhotoSortBy.ViewCount.ToString() + "_" + SortOrder.Descending.ToString());
            s.AppendFormat("<option value=\"{0}\">浏览次数 (升序)</option> ", PhotoSortBy.ViewCount.ToString() + "_" + SortOrder.Ascending.ToString());

            // Comment-count options appear only when comments are enabled, rating options only
            // when ratings are; these two pairs list ascending before descending.
            if (galleries.EnableComments)
            {
                s.AppendFormat("<option value=\"{0}\">评论数 (升序)</option> ", PhotoSortBy.TotalComments.ToString() + "_" + SortOrder.Ascending.ToString());
                s.AppendFormat("<option value=\"{0}\">评论数 (降序)</option> ", PhotoSortBy.TotalComments.ToString() + "_" + SortOrder.Descending.ToString());
            }
            if (galleries.EnableRatings)
            {
                s.AppendFormat("<option value=\"{0}\">等级 (升序)</option> ", PhotoSortBy.Rating.ToString() + "_" + SortOrder.Ascending.ToString());
                s.AppendFormat("<option value=\"{0}\">等级 (降序)</option> ", PhotoSortBy.Rating.ToString() + "_" + SortOrder.Descending.ToString());
            }

            s.Append("</select>");

            return s.ToString();
        }

        /// <summary>
        /// Builds album drop-down HTML for a user; the option matching a positive currentCategoryID
        /// is preselected, e.g. 7 selects the option with value 7.
        /// </summary>
        public static string CategoryDropDownList(string name, string userDomainName, int? currentCategoryID, string cssClass)
        {
            User user = Users.GetUser(userDomainName);
            PhotoSection galleries = PhotoSections.GetSection(user.UserID);
            // Throws when the user has no gallery section.
            if (galleries == null)
                throw new ArgumentException(string.Format("{0}相册不存在", userDomainName));
            List<UserCategory> userCategories = PhotoCategoryManager.Instance().GetUserCategories(user.UserID);

            StringBuilder s = new StringBuilder();

            s.AppendFormat("<select name=\"{0}\" id=\"{0}\" class=\"{1}\">", name, cssClass);
            foreach (UserCategory item in userCategories)
            {
                if (currentCategoryID.HasValue && currentCategoryID.Value > 0 && item.CategoryID == currentCategoryID.Value)
                    s.AppendFormat("<option selected=\"selected\" value=\"{0}\">{1}</option>", item.CategoryID, item.CategoryName);
                else
                    s.AppendFormat("<option value=\"{0}\">{1}</option>", item.CategoryID, item.CategoryName);
            }
            s.Append("</select>");

            return s.ToString();
        }        

        /// <summary>
        /// Resolves the domain user's gallery section and throws when there is none; callers also
        /// rely on that throw as an existence check.
        /// </summary>
        private PhotoSection GetPhotoSection(string userDomainName)
        {
            User domainUser = GetCurrentDomainUser(userDomainName);

            PhotoSection photoSection = PhotoSections.GetSection(domainUser.UserID);
            if (photoSection == null)
                throw new ArgumentException(string.Format("{0}用户相册不存在", userDomainName));

            return photoSection;
        }

        /// <summary>
        /// Sets the base title, then adds a gallery-specific browser title joined by the site's
        /// separator; without a gallery section only the base title remains.
        /// </summary>
        protected override void SetPageTitle(string userDomainName, string text)
        {
            User user = GetCurrentDomainUser(userDomainName);

            base.SetPageTitle(userDomainName, text);

            PhotoSection galleries = PhotoSections.GetSection(user.UserID);
            
            if (galleries == null) return;

            // Empty text gives "Section{sep}Owner{sep}Site"; otherwise the text leads, e.g.
            // "Subject{sep}Section{sep}Owner{sep}Site".
            if (string.IsNullOrEmpty(text))
                Header.AddTitle(string.Format("{1}{0}{2}{0}{3}", DalroNia.Common.Globals.BrowserTitleSeparator,
                    galleries.SectionName, GetCurrentDomainUser(userDomainName).DisplayName, DalroNia.Common.Globals.SiteName));
            else
                Header.AddTitle(string.Format("{1}{0}{2}{0}{3}{0}{4}", DalroNia.Common.Globals.BrowserTitleSeparator,
                    text, galleries.SectionName, GetCurrentDomainUser(userDomainName).DisplayName,
                    DalroNia.Common.Globals.SiteName));
        }
 

        /// <summary>
        /// 添加页面Meta标签
        /// </summary>
        /// <param name="currentPhoto"></param>
        private void SetPageMeta(Photo currentPhoto)
        {
            // Keywords: each tag is put in front of the running string, then the subject is
            // appended and the author added. Tags [a,b], subject S and author U give "b,a,S,U".
            // Without tags the result is "S,U".
            string keywords = string.Empty;
            string description = string.Empty;
            if (currentPhoto.UserTags != null && currentPhoto.UserTags.Count > 0)
            {
                foreach (var tag in currentPhoto.UserTags)
                {
                    if (tag != null)
                    {
                        keywords = string.Format("{1},{0}", keywords, tag.TagName);
                    }
                }
            }
            keywords += currentPhoto.Subject;
            keywords = string.Format("{0},{1}", keywords, currentPhoto.Author);
            // Description is "Subject：" followed by the body cut to 150 with TrimHtml.
            description = string.Format("{0}：{1}", currentPhoto.Subject, HtmlUtils.TrimHtml(currentPhoto.Body, 150));

            Header.AddMetaDescription(description);
            Header.AddMetaKeywords(keywords);
        }

        #endregion
    }
}
