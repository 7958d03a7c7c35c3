/*
 * Serves the public bookmark channel of an ASP.NET MVC site: full pages and partial controls that
 * list shared bookmarks by sort order, category, tag or recommendation, show one bookmark with its
 * votes, comments and collectors, and let signed-in users copy, vote on, comment on and recommend
 * bookmarks to clubs. Listing actions fill a BookmarkQuery, vote query or comment query, pass it
 * to the Bookmarks service and hand the resulting PagingDataSet or its Records to a view. Actions
 * that change data check CurrentUser first, call the service, leave a status in TempData and
 * redirect to the partial action that redraws the affected control. Every vote goes through the
 * private Vote helper, and the bookmark detail page fills its meta tags through SetPageMeta.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.Mvc;
using System.Web;
using System.Web.Routing;
using DalroNia.Common;
using DalroNia.LuceneSearch;
using DalroNia.Configuration;
using DalroNia.Application;
using DalroNia.Club;
using DalroNia.Common.Controllers;
using DalroNia.Utils;
using DalroNia.Web;
using DalroNia;

namespace DalroNia.Bookmark.Controllers
{
    /// <summary>
    /// 频道Controller层
    /// </summary>
    public class ChannelBookmarkController : ChannelControllerBase
    {
        /// <summary>
        /// 默认显示页面
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Home(BookmarkSortBy? sortBy, int? pageIndex)
        {
            SetPageTitle(ResourceManager.GetString("ChannelName_Bookmark"));
            // Home loads no bookmarks itself; it only records the sort order and page for the page
            // view. A missing sortBy becomes Hot and a missing pageIndex becomes 1, so a bare
            // request to the channel home behaves like ?sortBy=Hot&pageIndex=1.
            ViewData["sortBy"] = sortBy.HasValue ? sortBy : BookmarkSortBy.Hot;
            ViewData["pageIndex"] = pageIndex.HasValue ? pageIndex : 1;

            return View("Pages/Bookmarks/Home.aspx");
        }

        /// <summary>
        /// 浏览网摘左边栏
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_Categories(int? categoryID)
        {
            // The root categories are loaded on every call and are always the model. Children and
            // the current category are added only when a valid category is selected.
            List<SiteCategory> rootSiteCategories = SiteCategories.Instance(ApplicationIDs.Instance().Bookmark()).GetRoots();
            // A null, zero or negative categoryID skips the child lookup entirely, so the view
            // then gets only the roots and no childCategories or currentSiteCategory entries.
            if (categoryID.HasValue && categoryID.Value > 0)
            {
                SiteCategory selectSiteCategory = SiteCategories.Instance(ApplicationIDs.Instance().Bookmark()).Get(categoryID.Value);
                // An unknown id makes Get return null, and the action still renders the roots
                // without throwing, unlike the detail actions further down.
                if (selectSiteCategory != null)
                {
                    List<SiteCategory> childCategories;
                    // A selected child category shows its siblings and a selected root shows its
                    // own children. For example, choosing category 12 whose ParentID is 3 lists
                    // the children of 3, which include 12. Choosing root 3 lists the same set.
                    if (selectSiteCategory.ParentID > 0)
                    {
                        childCategories = SiteCategories.Instance(ApplicationIDs.Instance().Bookmark()).GetAllChilds(selectSiteCategory.ParentID);
                    }
                    else
                    {
                        childCategories = SiteCategories.Instance(ApplicationIDs.Instance().Bookmark()).GetAllChilds(selectSiteCategory.CategoryID);
                    }
                    ViewData["childCategories"] = childCategories;
                    ViewData["currentSiteCategory"] = selectSiteCategory;
                }
            }
            return PartialView("Controls/Bookmarks/Categories.ascx", rootSiteCategories);
        }

        /// <summary>
        /// 按分类浏览页面
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ListBookmarksByCategory(int categoryID, int? pageIndex)
        {
            SetPageTitle(ResourceManager.GetString("ChannelName_Bookmark"));

            // If the id matches no category, categoryName is simply left out of ViewData. The
            // child lookup below still runs with the raw id.
            SiteCategory category = SiteCategories.Instance(ApplicationIDs.Instance().Bookmark()).Get(categoryID);
            if (category != null)
            {
                String categoryName = category.CategoryName;
                ViewData["categoryName"] = categoryName;
            }

            // Only the category name and its children go to this page view. The bookmark list
            // itself comes from Control_ListBookmarksByCategoryID.
            List<SiteCategory> childlist = SiteCategories.Instance(ApplicationIDs.Instance().Bookmark()).GetAllChilds(categoryID);
            ViewData["childlist"] = childlist;

            return View("Pages/Bookmarks/ListBookmarksByCategory.aspx");
        }

        /// <summary>
        /// 按分类浏览左边栏
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ListBookmarksByCategoryID(int categoryID, int? pageIndex)
        {
            // For anonymous visitors votes stays null and is passed to the view as null, so the
            // ListBookmarks control has to cope with a missing userVotes entry.
            PagingDataSet<BookmarkVote> votes = null;
            if (!CurrentUser.IsAnonymous)
            {
                BookmarkVoteQuery voteQuery = new BookmarkVoteQuery();
                voteQuery.UserID = CurrentUser.UserID;
                voteQuery.SortBy = BookmarkVoteSortBy.CreateDate;
                voteQuery.SortOrder = SortOrder.Descending;
                // The vote query covers all of the user's votes, newest first, not only the
                // bookmarks on this page. Paging is switched off and 500 is passed as the size.
                voteQuery.PageSize = 500;
                voteQuery.EnablePaging = false;
                votes = Bookmarks.GetBookmarkVotes(voteQuery);
            }

            BookmarkQuery bookmarkQuery = new BookmarkQuery();
            bookmarkQuery.SiteCategoryID = categoryID;
            bookmarkQuery.IsPublic = true;
            bookmarkQuery.IncludeTags = true;
            bookmarkQuery.SortBy = BookmarkSortBy.Hot;
            bookmarkQuery.SortOrder = SortOrder.Descending;
            bookmarkQuery.PageSize = 5;

            // Null, zero, negative and 1 all map to page 1. Only values above 1 are used as given,
            // so pageIndex=3 asks for the third page of five hot bookmarks.
            if (pageIndex.HasValue && pageIndex > 1)
            {
                bookmarkQuery.PageIndex = pageIndex.Value;
            }
            else
            {
                bookmarkQuery.PageIndex = 1;
            }
            // The combined filter is: public, approved bookmarks in this category, hottest first,
            // with their tags included.
            bookmarkQuery.AuditingStatusForDisplay = AuditingStatusesForDisplay.Approved;

            PagingDataSet<Bookmark> bookmarks = Bookmarks.GetBookmarks(bookmarkQuery);

            // The whole PagingDataSet is the model, not just Records, so the control has the
            // paging totals it needs for its page links.
            ViewData["userVotes"] = votes;

            ViewData["user"] = CurrentUser;

            return PartialView("Controls/Bookmarks/ListBookmarks.ascx", bookmarks);
        }

        /// <summary>
        /// 按分类收藏
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult VoteForCategory(int bookmarkID, int categoryID, int? pageIndex)
        {
            // Anonymous users are sent to the login page, and endResponse true ends the request
            // there. Signed-in users cast their vote and then get the same category list control
            // back.
            if (CurrentUser.IsAnonymous)
            {
                Response.Redirect(SiteUrls.Instance().Login(true),true);
            }
            else
            {
                Vote(bookmarkID);
            }

            // The redirect keeps categoryID and pageIndex, so after voting the user sees the same
            // page of the category list, now including the new vote.
            return RedirectToAction("Control_ListBookmarksByCategoryID", new { categoryID = categoryID, pageIndex = pageIndex });
        }

        /// <summary>
        /// 按分类删除网摘
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult DeleteBookmarkForCategory(int bookmarkID, int categoryID, int? pageIndex)
        {
            // Deleting is a GET action limited to content administrators. Anyone else gets a
            // NoPermission exception and nothing is deleted.
            if (CurrentUser.IsContentAdministrator)
            {
                Bookmarks.DeleteBookmark(bookmarkID);
            }
            else
            {
                throw new PRIBENIXException(Common.ExceptionType.NoPermission);
            }

            return RedirectToAction("Control_ListBookmarksByCategoryID", new { categoryID = categoryID, pageIndex = pageIndex });
        }


        /// <summary>
        /// 所有网摘中的标签
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult BookmarkTagMap()
        {
            // The outer format puts the pieces in the order page name, channel name, site name,
            // with the separator between each. With a separator of " - " this gives "标签地图 -
            // <channel> - <site>".
            DalroNia.Web.Header.AddTitle(string.Format("{1}{0}{2}{0}{3}", Globals.BrowserTitleSeparator, "标签地图", ResourceManager.GetString("ChannelName_Bookmark"), Globals.SiteName));
            // The breadcrumb has two items: the channel name linked to the channel home, then the
            // current page with an empty URL, so the last item is shown without a link.
            BreadCrumb.AddBreadCrumbItem(ResourceManager.GetString("ChannelName_Bookmark"), SiteUrls.Instance().ChannelBookmarkHome());
            BreadCrumb.AddBreadCrumbItem("热门标签", string.Empty);

            // An unmodified SiteTagQuery is sent, so the tag map contains whatever the query class
            // returns by default. Only Records is handed to the view.
            SiteTagQuery tagQuery = new SiteTagQuery();
            PagingDataSet<SiteTag> tagss = UserBookmarkTagManager.Instance().GetSiteTags(tagQuery);
            return View("Pages/Bookmarks/BookmarkTagMap.aspx", tagss.Records);
        }

        /// <summary>
        /// 显示当前所有热门标签数据
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_SiteTag()
        {
            SiteTagQuery tagQuery = new SiteTagQuery();
            // Same tag source as BookmarkTagMap, cut down to 20 tags for the side control.
            tagQuery.PageSize = 20;
            PagingDataSet<SiteTag> tagss = UserBookmarkTagManager.Instance().GetSiteTags(tagQuery);
            return PartialView("Controls/Bookmarks/SiteTag.ascx", tagss.Records);
        }

        /// <summary>
        /// 按照传输值生成Tap
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_tab_Bookmarks(int pageSize, BookmarkSortBy sortBy)
        {
            BookmarkQuery bookmarkQuery = new BookmarkQuery();
            // -1 is the same SiteCategoryID that the other channel-wide listings in this
            // controller use, instead of a real category id.
            bookmarkQuery.SiteCategoryID = -1;
            bookmarkQuery.IsPublic = true;
            // Tags are not loaded for the tab list. No AuditingStatusForDisplay is set here,
            // unlike the block and left-column lists, so the query's own default applies.
            bookmarkQuery.IncludeTags = false;
            bookmarkQuery.SortBy = sortBy;
            bookmarkQuery.SortOrder = SortOrder.Descending;
            // The caller chooses the page size. PageIndex is not set, so the query class's
            // starting page is used.
            bookmarkQuery.PageSize = pageSize;
            bookmarkQuery.EnablePaging = true;
            PagingDataSet<Bookmark> bookmarks = Bookmarks.GetBookmarks(bookmarkQuery);
            // sortBy is passed back so the tab control knows which ordering it is showing.
            ViewData["sortBy"] = sortBy;
            return PartialView("Controls/Bookmarks/tab_Bookmarks.ascx", bookmarks.Records);

        }

        /// <summary>
        /// 网摘区块列表
        /// </summary>
        public ActionResult Control_ListBookmarksBlock(int pageSize)
        {
            // This action has no AcceptVerbs attribute, so it answers any HTTP verb. It returns
            // the top pageSize approved, public bookmarks by hotness as one unpaged block.
            BookmarkQuery bookmarkQuery = new BookmarkQuery();
            bookmarkQuery.SiteCategoryID = -1;
            bookmarkQuery.IsPublic = true;
            bookmarkQuery.IncludeTags = false;
            bookmarkQuery.SortBy = BookmarkSortBy.Hot;
            bookmarkQuery.SortOrder = SortOrder.Descending;
            bookmarkQuery.PageSize = pageSize;
            bookmarkQuery.AuditingStatusForDisplay = AuditingStatusesForDisplay.Approved;
            bookmarkQuery.EnablePaging = false;
            PagingDataSet<Bookmark> bookmarks = Bookmarks.GetBookmarks(bookmarkQuery);
            return PartialView("Controls/Bookmarks/ListBookmarksBlock.ascx", bookmarks.Records);
        }

        /// <summary>
        /// 按标签浏览页面
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ListBookmarksByTag(string tagName, int? pageIndex)
        {
            // Raw angle brackets become spaces and their URL-encoded forms become HTML entities
            // before the tag is used in the title, the breadcrumb and ViewData. For example "a<b>"
            // turns into "a b " and "x%3Cy" into "x&lt;y".
            if (!string.IsNullOrEmpty(tagName))
                tagName = tagName.Replace('<', ' ').Replace('>', ' ').Replace("%3C", "&lt;").Replace("%3E", "&gt;");

            // The inner format puts the tag in quotes, followed by the rest of the page-name
            // phrase. The outer format then adds channel and site exactly as on the tag map page.
            DalroNia.Web.Header.AddTitle(string.Format("{1}{0}{2}{0}{3}", Globals.BrowserTitleSeparator, string.Format("\"{0}\"标签下的网摘", tagName), ResourceManager.GetString("ChannelName_Bookmark"), Globals.SiteName));
            BreadCrumb.AddBreadCrumbItem(ResourceManager.GetString("ChannelName_Bookmark"), SiteUrls.Instance().ChannelBookmarkHome());
            BreadCrumb.AddBreadCrumbItem(string.Format("\"{0}\"标签下的网摘", tagName), string.Empty);

            ViewData["tagName"] = tagName;
            // A missing pageIndex becomes 1. Any supplied value, including 0, is passed to the
            // view unchanged.
            ViewData["pageIndex"] = pageIndex.HasValue ? pageIndex.Value : 1;
            return View("Pages/Bookmarks/ListBookmarksByTag.aspx");
        }

        /// <summary>
        /// 推荐网摘页面
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ListCommendBookmarks(int? pageIndex)
        {
            SetPageTitle(ResourceManager.GetString("ChannelName_Bookmark"));
            // The recommendation query is limited to the bookmark application and is paged at 20
            // items. Page numbers below 2 are clamped to 1 just as in the bookmark lists.
            RecommendedItemQuery commendItemsQuery = new RecommendedItemQuery();
            commendItemsQuery.ApplicationID = ApplicationIDs.Instance().Bookmark();
            commendItemsQuery.EnablePaging = true;
            commendItemsQuery.PageSize = 20;

            if (pageIndex.HasValue && pageIndex > 1)
            {
                commendItemsQuery.PageIndex = pageIndex.Value;
            }
            else
            {
                commendItemsQuery.PageIndex = 1;
            }

            //获取推荐数据
            PagingDataSet<RecommendedItem> recommededItems = RecommendedItems.GetRecommendedItems(commendItemsQuery);
            List<Bookmark> bookmarks = new List<Bookmark>();

            // Each recommendation's ItemID is used as a bookmark id and loaded with its own
            // GetBookmark call. The list therefore has one entry per recommendation record, in the
            // same order.
            foreach (RecommendedItem item in recommededItems.Records)
            {
                bookmarks.Add(Bookmarks.GetBookmark(item.ItemID, false));
            }
            // The page view gets the page index and size that were actually used, because its
            // model is a plain List with no paging information.
            ViewData["pageIndex"] = commendItemsQuery.PageIndex;
            ViewData["pageSize"] = commendItemsQuery.PageSize;
            return View("Pages/Bookmarks/CommendBookmarks.aspx", bookmarks);
        }

        /// <summary>
        /// 推荐显示控件
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ListCommendBookmarks()
        {
            RecommendedItemQuery commendItemsQuery = new RecommendedItemQuery();

            commendItemsQuery.EnablePaging = false;
            commendItemsQuery.ApplicationID = ApplicationIDs.Instance().Bookmark();
            // This control shows the six most recent recommendations of one type as an unpaged
            // list, and passes the recommendation records themselves rather than bookmarks.
            commendItemsQuery.PageSize = 6;
            //编辑推荐类型
            commendItemsQuery.CommendTypeID = 114001;
            //按最新推荐排序
            commendItemsQuery.SortBy = RecommendeItemsSortBy.CommendDate;
            //获取推荐数据
            PagingDataSet<RecommendedItem> recommededItems = RecommendedItems.GetRecommendedItems(commendItemsQuery);

            return PartialView("Controls/Bookmarks/ListCommendBookmarks.ascx", recommededItems.Records);
        }

        /// <summary>
        /// 按标签名称浏览左边栏
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ListBookmarksByTagName(string tagName, int? pageIndex)
        {
            // The same bracket replacement as ListBookmarksByTag is applied, so the TagName filter
            // uses exactly the text that the page shows.
            if (!string.IsNullOrEmpty(tagName))
                tagName = tagName.Replace('<', ' ').Replace('>', ' ').Replace("%3C", "&lt;").Replace("%3E", "&gt;");

            // The current user's votes are loaded in the same way as in the category list, and
            // stay null for anonymous visitors.
            PagingDataSet<BookmarkVote> votes = null;
            if (!CurrentUser.IsAnonymous)
            {
                BookmarkVoteQuery voteQuery = new BookmarkVoteQuery();
                voteQuery.UserID = CurrentUser.UserID;
                voteQuery.SortBy = BookmarkVoteSortBy.CreateDate;
                voteQuery.SortOrder = SortOrder.Descending;
                voteQuery.PageSize = 500;
                voteQuery.EnablePaging = false;
                votes = Bookmarks.GetBookmarkVotes(voteQuery);
            }

            BookmarkQuery query = new BookmarkQuery();
            // The tag filter is combined with the channel-wide category value, so bookmarks with
            // this tag are matched in every category.
            query.SiteCategoryID = -1;

            query.TagName = tagName;

            query.IsPublic = true;
            query.IncludeTags = true;
            query.SortBy = BookmarkSortBy.Hot;
            query.SortOrder = SortOrder.Descending;
            query.PageSize = 5;
            // Only a missing pageIndex becomes 1; a supplied value is used as given.
            query.PageIndex = pageIndex.HasValue ? pageIndex.Value : 1;
            query.AuditingStatusForDisplay = AuditingStatusesForDisplay.Approved;

            PagingDataSet<Bookmark> bookmarks = Bookmarks.GetBookmarks(query);

            ViewData["userVotes"] = votes;

            ViewData["user"] = CurrentUser;

            return PartialView("Controls/Bookmarks/ListBookmarks.ascx", bookmarks);
        }

        /// <summary>
        /// 按排序浏览左边栏
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ListBookmarksBySort(BookmarkSortBy sortBy, int? pageIndex)
        {
            // The current user's votes are loaded for the shared ListBookmarks control, as in the
            // category and tag lists.
            PagingDataSet<BookmarkVote> votes = null;
            if (!CurrentUser.IsAnonymous)
            {
                BookmarkVoteQuery voteQuery = new BookmarkVoteQuery();
                voteQuery.UserID = CurrentUser.UserID;
                voteQuery.SortBy = BookmarkVoteSortBy.CreateDate;
                voteQuery.SortOrder = SortOrder.Descending;
                voteQuery.PageSize = 500;
                voteQuery.EnablePaging = false;
                votes = Bookmarks.GetBookmarkVotes(voteQuery);
            }

            BookmarkQuery query = new BookmarkQuery();
            query.SiteCategoryID = -1;
            query.IsPublic = true;
            query.IncludeTags = true;
            // The caller's sortBy replaces the fixed Hot order that the category and tag lists
            // use.
            query.SortBy = sortBy;
            query.SortOrder = SortOrder.Descending;
            query.PageSize = 5;

            if (pageIndex.HasValue && pageIndex > 1)
            {
                query.PageIndex = pageIndex.Value;
            }
            else
            {
                query.PageIndex = 1;
            }
            query.AuditingStatusForDisplay = AuditingStatusesForDisplay.Approved;

            query.EnablePaging = true;
            PagingDataSet<Bookmark> bookmarks = Bookmarks.GetBookmarks(query);

            // Echoing sortBy lets the control build its paging and action links for the same
            // ordering. DeleteBookmarkForSort and VoteForSort redirect back here with it.
            ViewData["sortBy"] = sortBy;

            ViewData["userVotes"] = votes;

            ViewData["user"] = CurrentUser;

            return PartialView("Controls/Bookmarks/ListBookmarks.ascx", bookmarks);
        }

        /// <summary>
        /// 查看网摘
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ShowBookmark(int bookmarkID, int? pageIndex)
        {
            // A bookmark id that does not exist stops the page with an ItemNotExists exception
            // before any title or counter work is done.
            Bookmark bookmark = Bookmarks.GetBookmark(bookmarkID, true);
            if (bookmark == null)
            {
                throw new PRIBENIXException(Common.ExceptionType.ItemNotExists);
            }

            DalroNia.Web.Header.AddTitle(string.Format("{1}{0}{2}{0}{3}", Globals.BrowserTitleSeparator,
                bookmark.Title,
                ResourceManager.GetString("ChannelName_Bookmark"),
                Globals.SiteName));

            ViewData["bookmark"] = bookmark;
            ViewData["pageIndex"] = pageIndex.HasValue ? pageIndex.Value : 1;
            // AddWebView is called on every request of this page for this bookmark id, so
            // reloading the page also counts as a view.
            Counter counter = CounterFactory.GetCounter(typeof(BookmarkCounter));
            counter.AddWebView(bookmarkID);

            // The meta tags are added after the title and are built from the same bookmark object.
            SetPageMeta(bookmark);

            return View("Pages/Bookmarks/ShowBookmark.aspx");
        }

        /// <summary>
        /// Builds the page's meta keywords and description from one bookmark. Keywords are made by
        /// putting each tag name in front of the growing string, then appending title, author and,
        /// if there is one, the category name. Description is the title, a full-width colon, and
        /// the body passed through HtmlUtils.TrimHtml with a length of 150.
        /// </summary>
        private void SetPageMeta(Bookmark bookmark)
        {
            string keywords = string.Empty;
            string description = string.Empty;

            // Null tag lists, empty lists and null entries are skipped, so a bookmark without tags
            // starts its keywords straight from the title.
            if (bookmark.Tags != null && bookmark.Tags.Count > 0)
            {
                foreach (UserTag tag in bookmark.Tags)
                {
                    if (tag != null)
                    {
                        // Each tag is put in front, so the tag order is reversed. For tags A then
                        // B, title T, author U and category C, the loop gives "B,A," and the final
                        // string is "B,A,T,U,C". Without tags and without a category it is "T,U".
                        keywords = string.Format("{1},{0}", keywords, tag.TagName);
                    }
                }
            }
            keywords += bookmark.Title;
            keywords = string.Format("{0},{1}", keywords, bookmark.Author);
            if (bookmark.SiteCategory != null)
                keywords = string.Format("{0},{1}", keywords, bookmark.SiteCategory.CategoryName);


            description = string.Format("{0}：{1}", bookmark.Title, HtmlUtils.TrimHtml(bookmark.Body, 150));

            DalroNia.Web.Header.AddMetaDescription(description);
            DalroNia.Web.Header.AddMetaKeywords(keywords);
        }

        /// <summary>
        /// 显示网摘详细信息，按条件显示，有投票结果，有投票的用户
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ShowBookmark(int bookmarkID)
        {
            Bookmark bookmark = Bookmarks.GetBookmark(bookmarkID, true);
            if (bookmark == null) throw new PRIBENIXException(Common.ExceptionType.ItemNotExists);

            // An empty set is used here instead of null, so the TotalRecords test below needs no
            // null check. Anonymous visitors reach that test with this freshly built set.
            PagingDataSet<BookmarkVote> userVotes = new PagingDataSet<BookmarkVote>();
            if (!CurrentUser.IsAnonymous)
            {
                BookmarkVoteQuery voteQuery = new BookmarkVoteQuery();
                // Filtering by both bookmark and user means that any record returned shows the
                // current user has already voted for this bookmark.
                voteQuery.BookmarkID = bookmarkID;
                voteQuery.UserID = CurrentUser.UserID;
                voteQuery.SortBy = BookmarkVoteSortBy.CreateDate;
                voteQuery.SortOrder = SortOrder.Descending;
                voteQuery.PageSize = 500;
                voteQuery.EnablePaging = false;
                userVotes = Bookmarks.GetBookmarkVotes(voteQuery);
            }

            if (userVotes.TotalRecords == 0)
            {
                ViewData["isUserVoted"] = false;
            }
            else
            {
                ViewData["isUserVoted"] = true;
            }

            ViewData["bookmark"] = bookmark;

            //验证该网摘是否已推荐
            bool isRecommended = false;
            // The recommendation query is filtered only by application, and this bookmark's id is
            // looked for among the records it returns. Only those records are scanned, and the
            // loop stops at the first match.
            RecommendedItemQuery recommendedItemsQuery = new RecommendedItemQuery();
            recommendedItemsQuery.ApplicationID = ApplicationIDs.Instance().Bookmark();
            PagingDataSet<RecommendedItem> recommendedItems = RecommendedItems.GetRecommendedItems(recommendedItemsQuery);
            if (recommendedItems != null && recommendedItems.TotalRecords > 0)
            {
                foreach (RecommendedItem recommended in recommendedItems.Records)
                {
                    if (recommended.ItemID == bookmark.BookmarkID)
                    {
                        isRecommended = true;
                        break;
                    }
                }
            }

            ViewData["isRecommended"] = isRecommended;

            return PartialView("Controls/Bookmarks/ShowBookmark.ascx");
        }

        /// <summary>
        /// 被收藏人列表
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ListFavoriteUsers(int bookmarkID)
        {
            PagingDataSet<BookmarkVote> userVotes = null;
            // A missing bookmark throws ItemNotExists before the collector list is queried.
            Bookmark bookmark = Bookmarks.GetBookmark(bookmarkID, true);
            if (bookmark != null)
            {
                if (!CurrentUser.IsAnonymous)
                {
                    BookmarkVoteQuery voteQuery = new BookmarkVoteQuery();
                    voteQuery.UserID = CurrentUser.UserID;
                    voteQuery.SortBy = BookmarkVoteSortBy.CreateDate;
                    voteQuery.SortOrder = SortOrder.Descending;
                    voteQuery.PageSize = 500;
                    voteQuery.EnablePaging = false;
                    userVotes = Bookmarks.GetBookmarkVotes(voteQuery);
                }
            }
            else throw new PRIBENIXException(Common.ExceptionType.ItemNotExists);
            // The model is the list of public user copies of this bookmark, with their tags.
            // Paging is turned off and 100 is passed as the size.
            UserBookmarkQuery users = new UserBookmarkQuery();
            users.BookmarkID = bookmarkID;
            users.IsPublic = true;
            users.IncludeTags = true;
            users.PageSize = 100;
            users.EnablePaging = false;

            PagingDataSet<UserBookmark> bookmarks = Bookmarks.GetUserBookmarks(users);
            return PartialView("Controls/Bookmarks/BookmarkUsers.ascx", bookmarks.Records);
        }

        /// <summary>
        /// 支持该网摘的用户列表
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ListBackers(int bookmarkID)
        {
            PagingDataSet<BookmarkVote> userVotes = null;
            // A missing bookmark throws ItemNotExists before the backer list is queried.
            Bookmark bookmark = Bookmarks.GetBookmark(bookmarkID, true);
            if (bookmark != null)
            {
                if (!CurrentUser.IsAnonymous)
                {
                    BookmarkVoteQuery voteQuery = new BookmarkVoteQuery();
                    voteQuery.UserID = CurrentUser.UserID;
                    voteQuery.SortBy = BookmarkVoteSortBy.CreateDate;
                    voteQuery.SortOrder = SortOrder.Descending;
                    voteQuery.PageSize = 500;
                    voteQuery.EnablePaging = false;
                    userVotes = Bookmarks.GetBookmarkVotes(voteQuery);
                }
            }
            else throw new PRIBENIXException(Common.ExceptionType.ItemNotExists);
            //支持的用户

            BookmarkVoteQuery query = new BookmarkVoteQuery();
            // Backers are the vote records for this bookmark that have IsBacker true. Vote sets
            // that flag on every vote it creates, so each vote cast through this controller shows
            // up here.
            query.BookmarkID = bookmarkID;
            query.IsBacker = true;
            query.PageSize = 1000;
            query.EnablePaging = false;
            PagingDataSet<BookmarkVote> backers = Bookmarks.GetBookmarkVotes(query);
            return PartialView("Controls/Bookmarks/Backers.ascx", backers.Records);
        }

        /// <summary>
        /// 复制到我的网摘,左键点击添加收藏处 
        /// </summary>
        public ActionResult CopyToMyBookmarkByRightClick()
        {
            // Anonymous users are redirected to the login page. The rest of the action then
            // prepares the "add to my bookmarks" page from the query string.
            if (CurrentUser.IsAnonymous == true)
            {
                Response.Redirect(SiteUrls.Instance().Login(true));
            }

            SetPageTitle("添加到我的网摘");
            Bookmark bookmark = new Bookmark();
            // Title, Url and Excerpt are read from the query string, trimmed, and become empty
            // strings when absent. Excerpt fills Body.
            bookmark.Title = Request.QueryString.GetString("Title", "").Trim();
            bookmark.BookmarkUrl = Request.QueryString.GetString("Url", "").Trim();


            bookmark.Body = Request.QueryString.GetString("Excerpt", "").Trim();
            // The duplicate check is per user. If this user already saved the URL, the page is
            // shown with StatusMessageType 0 and without the category data loaded below.
            if (Bookmarks.UrlIsExist(bookmark.BookmarkUrl, CurrentUser.UserID))
            {
                TempData["StatusMessageType"] = 0;
                return View("Pages/Bookmarks/CopyToMyBookmarkByRightClick.aspx", bookmark);
            }

            //读取该用户下的我的网摘分类
            List<UserCategory> userCategories = UserBookmarkCategoryManager.Instance().GetUserCategories(CurrentUser.UserID);
            ViewData["userCategories"] = userCategories;

            //读取可用的总站分类
            List<SiteCategory> rootSiteCategories = SiteCategories.Instance(ApplicationIDs.Instance().Bookmark()).GetRoots();
            // Both the rootSiteCategories flag and Depth are set only when at least one root site
            // category exists. Otherwise ViewData has neither key.
            if (rootSiteCategories.Count > 0)
            {
                ViewData["rootSiteCategories"] = true;
                // Depth is one less than the configured category level, so a SiteCategoryLevel of
                // 3 gives Depth 2.
                ViewData["Depth"] = BookmarkConfiguration.Instance().SiteCategoryLevel - 1;
            }

            return View("Pages/Bookmarks/CopyToMyBookmarkByRightClick.aspx", bookmark);
        }

        /// <summary>
        /// 复制到我的网摘
        /// </summary>
        public ActionResult Control_CopyToMyBookmark(int? bookmarkID)
        {
            if (CurrentUser.IsAnonymous == true)
            {
                Response.Redirect(SiteUrls.Instance().Login(true));
            }

            SetPageTitle("添加到我的网摘");
            Bookmark bookmark = new Bookmark();
            // With no id, or an id of 0 or less, an empty Bookmark is rendered with no categories
            // or tags, as a blank copy form.
            if (bookmarkID.HasValue && bookmarkID.Value > 0)
            {
                bookmark = Bookmarks.GetBookmark(bookmarkID.Value, true);
                if (bookmark == null) throw new PRIBENIXException(Common.ExceptionType.ItemNotExists);
                // If the current user already has this URL, the control is returned with
                // StatusMessageType 0 and without the user categories and tag list.
                if (Bookmarks.UrlIsExist(bookmark.BookmarkUrl, CurrentUser.UserID))
                {
                    TempData["StatusMessageType"] = 0;
                    return View("Controls/Bookmarks/CopyToMyBookmark.ascx", bookmark);
                }
                //读取该用户下的我的网摘分类
                List<UserCategory> userCategories = UserBookmarkCategoryManager.Instance().GetUserCategories(CurrentUser.UserID);
                ViewData["userCategories"] = userCategories;

                // Tag names are joined with a comma after each one, so tags "a" and "b" give
                // "a,b," with a trailing comma.
                string tagList = string.Empty;
                foreach (UserTag tag in bookmark.Tags)
                {
                    tagList = tagList + tag.TagName + ",";
                }
                ViewData["tagList"] = tagList;

                ViewData["Depth"] = BookmarkConfiguration.Instance().SiteCategoryLevel - 1;
            }
            return PartialView("Controls/Bookmarks/CopyToMyBookmark.ascx", bookmark);
        }

        /// <summary>
        /// 显示修改网摘页面
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_EditBookmark(int bookmarkID, BookmarkSortBy sortBy, int pageIndex)
        {
            Bookmark bookmark = new Bookmark();
            // Only content administrators get the edit form; everyone else gets NoPermission.
            // sortBy and pageIndex are kept in ViewData, and UpdateBookmark sends them back here
            // after saving.
            if (CurrentUser.IsContentAdministrator)
            {
                bookmark = Bookmarks.GetBookmark(bookmarkID, true);
                if (bookmark == null)
                {
                    throw new PRIBENIXException(Common.ExceptionType.ItemNotExists);
                }

                ViewData["sortBy"] = sortBy;
                ViewData["pageIndex"] = pageIndex;

                //读取可用的总站分类
                List<SiteCategory> rootSiteCategories = SiteCategories.Instance(ApplicationIDs.Instance().Bookmark()).GetRoots();
                if (rootSiteCategories.Count > 0)
                {
                    ViewData["rootSiteCategories"] = true;
                    ViewData["Depth"] = BookmarkConfiguration.Instance().SiteCategoryLevel - 1;
                }
            }
            else
            {
                throw new PRIBENIXException(Common.ExceptionType.NoPermission);
            }
            return PartialView("Controls/Bookmarks/EditBookmark.ascx", bookmark);
        }

        /// <summary>
        /// 新增网摘
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_NewBookmark()
        {
            // The new-bookmark form is shown only to signed-in users. The TempData status set by
            // CreateBookmark is read by this control after the redirect.
            if (CurrentUser.IsAnonymous == true)
            {
                Response.Redirect(SiteUrls.Instance().Login(true), true);
            }

            return PartialView("Controls/Bookmarks/NewBookmark.ascx");
        }

        /// <summary>
        /// 删除网摘
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult DeleteBookmarkForSort(int bookmarkID, BookmarkSortBy sortBy, int pageIndex)
        {
            if (CurrentUser.IsContentAdministrator)
            {
                // An id of 0 or less is ignored, but the redirect to the same sort and page still
                // happens.
                if (bookmarkID > 0)
                    Bookmarks.DeleteBookmark(bookmarkID);
            }
            else
            {
                throw new PRIBENIXException(Common.ExceptionType.NoPermission);
            }
            return RedirectToAction("Control_ListBookmarksBySort", new { sortBy = sortBy, pageIndex = pageIndex });
        }

        /// <summary>
        /// 删除收藏
        /// 显示收藏
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult DeleteBookmarkForShow(int bookmarkID)
        {
            if (CurrentUser.IsContentAdministrator)
            {
                // After the delete the bookmark's own page no longer has a record to show, so the
                // redirect goes to the channel home instead.
                Bookmarks.DeleteBookmark(bookmarkID);
            }
            else
            {
                throw new PRIBENIXException(Common.ExceptionType.NoPermission);
            }
            return RedirectToAction("Home");

        }

        /// <summary>
        /// 按照标签删除
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult DeleteBookmarkForTag(int bookmarkID, string tagName, int pageIndex)
        {
            if (CurrentUser.IsContentAdministrator)
            {
                Bookmarks.DeleteBookmark(bookmarkID);
            }
            else
            {
                throw new PRIBENIXException(Common.ExceptionType.NoPermission);
            }
            // The redirect keeps the tag and the page, so the administrator sees the same tag list
            // page again.
            return RedirectToAction("Control_ListBookmarksByTagName", new { tagName = tagName, pageIndex = pageIndex });

        }

        /// <summary>
        /// 网摘首页添加网摘
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult CreateBookmark(bool isCopy)
        {
            if (CurrentUser.IsAnonymous == true)
            {
                Response.Redirect(SiteUrls.Instance().Login(true), true);
            }
            else
            {
                User user = CurrentUser;

                // The URL is read from the BookmarkUrl field. When that field is empty or missing,
                // the bookmarkUrlValue field is used instead.
                string url = Request.Form.GetString("BookmarkUrl", string.Empty).Trim();

                if (string.IsNullOrEmpty(url))
                {
                    url = Request.Form.GetString("bookmarkUrlValue", string.Empty).Trim();
                }

                // A URL this user already saved is rejected with StatusMessageType 0. The redirect
                // goes to the new-bookmark control whatever isCopy is.
                if (Bookmarks.UrlIsExist(url, user.UserID))
                {
                    TempData["StatusMessageContent"] = "您已经收藏该网摘，无需再次收藏";
                    TempData["StatusMessageType"] = 0;
                    return RedirectToAction("Control_NewBookmark");
                }

                UserBookmark bookmark = new UserBookmark();
                bookmark.UserID = user.UserID;
                bookmark.Author = user.DisplayName;
                bookmark.BookmarkUrl = url;
                bookmark.Title = Request.Form.GetString("title", string.Empty).Trim();
                bookmark.ThumbnailUrl = Request.Form.GetString("thumbnailUrl", string.Empty).Trim();
                bookmark.Body = Request.Form.GetString("body", string.Empty).Trim();
                // isPublic defaults to true and star to 0 when the form leaves them out.
                bookmark.IsPublic = Request.Form.GetBool("isPublic", true);
                bookmark.Rate = Request.Form.GetInt("star", 0);

                List<int> tagIDs = new List<int>();
                // The tag field is split on UserTagManager.SplitCharacters with empty pieces
                // removed, so an empty field gives no tags and leaves tagIDs empty.
                string[] tags = Request.Form.GetString("itemTag", string.Empty).Split(UserTagManager.SplitCharacters, StringSplitOptions.RemoveEmptyEntries);
                if (tags != null && tags.Length > 0)
                {
                    foreach (string tag in tags)
                    {
                        // Each piece is trimmed and looked up among the current user's own tags.
                        // An unknown name is created and the id returned by CreateUserTag is used;
                        // a known name contributes its existing TagID.
                        if (UserBookmarkTagManager.Instance().GetUserTag(tag.Trim(), CurrentUser.UserID) == null)
                        {
                            UserTag userTag = new UserTag();
                            userTag.TagName = tag.Trim();
                            userTag.UserID = CurrentUser.UserID;
                            tagIDs.Add(UserBookmarkTagManager.Instance().CreateUserTag(userTag));
                        }
                        else
                        {
                            tagIDs.Add(UserBookmarkTagManager.Instance().GetUserTag(tag, CurrentUser.UserID).TagID);
                        }
                    }
                }

                // When no user category is chosen, UserCategoryID is -1.
                bookmark.UserCategoryID = Request.Form.GetInt("bookmarkUserCategoryDDL", -1);

                string memo = Request.Form.GetString("comment", string.Empty).Trim();

                // The user bookmark is created with site category 0 and the memo text. The tag
                // update reads bookmark.UserBookmarkID after CreateUserBookmark has run, so these
                // two calls must stay in this order.
                Bookmarks.CreateUserBookmark(bookmark, 0, memo);
                UserBookmarkTagManager.Instance().UpdateUserTagsOfItem(bookmark.UserBookmarkID, tagIDs);
                // Across this controller, StatusMessageType 1 marks success, 0 marks an
                // already-saved URL, and -1 marks a wrong verification code.
                TempData["StatusMessageType"] = 1;
            }

            // isCopy decides which form control is redrawn: the copy control or the new-bookmark
            // control.
            if (isCopy) return RedirectToAction("Control_CopyToMyBookmark", "ChannelBookmark");
            else return RedirectToAction("Control_NewBookmark", "ChannelBookmark");
        }

        /// <summary>
        /// 左键点击添加收藏处
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult CreateBookmarkByRightClick()
        {
            if (CurrentUser.IsAnonymous == true)
            {
                Response.Redirect(SiteUrls.Instance().Login(true), true);
            }
            else
            {
                // Works like CreateBookmark, with two differences: a site category is also read
                // from the form, and success returns to the right-click page.
                User user = CurrentUser;

                string url = Request.Form.GetString("BookmarkUrl", string.Empty).Trim();

                if (string.IsNullOrEmpty(url))
                {
                    url = Request.Form.GetString("bookmarkUrlValue", string.Empty).Trim();
                }

                if (Bookmarks.UrlIsExist(url, user.UserID))
                {
                    TempData["StatusMessageContent"] = "您已经收藏该网摘，无需再次收藏";
                    TempData["StatusMessageType"] = 0;
                    return RedirectToAction("Control_NewBookmark");
                }

                UserBookmark bookmark = new UserBookmark();
                bookmark.UserID = user.UserID;
                bookmark.Author = user.DisplayName;
                bookmark.BookmarkUrl = url;
                bookmark.Title = Request.Form.GetString("title", string.Empty).Trim();
                bookmark.ThumbnailUrl = Request.Form.GetString("thumbnailUrl", string.Empty).Trim();
                bookmark.Body = Request.Form.GetString("body", string.Empty).Trim();
                bookmark.IsPublic = Request.Form.GetBool("isPublic", true);
                bookmark.Rate = Request.Form.GetInt("star", 0);

                List<int> tagIDs = new List<int>();
                string[] tags = Request.Form.GetString("itemTag", string.Empty).Split(UserTagManager.SplitCharacters, StringSplitOptions.RemoveEmptyEntries);
                if (tags != null && tags.Length > 0)
                {
                    foreach (string tag in tags)
                    {
                        if (UserBookmarkTagManager.Instance().GetUserTag(tag.Trim(), CurrentUser.UserID) == null)
                        {
                            UserTag userTag = new UserTag();
                            userTag.TagName = tag.Trim();
                            userTag.UserID = CurrentUser.UserID;
                            tagIDs.Add(UserBookmarkTagManager.Instance().CreateUserTag(userTag));
                        }
                        else
                        {
                            tagIDs.Add(UserBookmarkTagManager.Instance().GetUserTag(tag, CurrentUser.UserID).TagID);
                        }
                    }
                }

                bookmark.UserCategoryID = Request.Form.GetInt("bookmarkUserCategoryDDL", -1);

                // The site category defaults to 0 when the drop-down is absent, which is the same
                // value CreateBookmark always passes.
                int siteCategoryID = Request.Form.GetInt("bookmarkSiteCategoryDDL", 0);
                string memo = Request.Form.GetString("comment", string.Empty).Trim();

                Bookmarks.CreateUserBookmark(bookmark, siteCategoryID, memo);
                UserBookmarkTagManager.Instance().UpdateUserTagsOfItem(bookmark.UserBookmarkID, tagIDs);
                TempData["StatusMessageType"] = 1;
            }

            return RedirectToAction("CopyToMyBookmarkByRightClick", "ChannelBookmark");
        }

        /// <summary>
        /// 更新网摘
        /// </summary>
        [AcceptVerbsAttribute(HttpVerbs.Post)]
        public ActionResult UpdateBookmark(int bookmarkID, BookmarkSortBy sortBy, int pageIndex)
        {
            if (CurrentUser.IsContentAdministrator)
            {
                // A bookmark that no longer exists raises an Undefined exception here, not
                // ItemNotExists.
                Bookmark bookmark = Bookmarks.GetBookmark(bookmarkID, true);
                if (bookmark == null)
                {
                    throw new PRIBENIXException(Common.ExceptionType.Undefined);
                }

                bookmark.Title = Request.Form.GetString("title", string.Empty).Trim();
                bookmark.ThumbnailUrl = Request.Form.GetString("thumbnail", string.Empty).Trim();
                bookmark.Body = Request.Form.GetString("brief", string.Empty).Trim();
                // The hit counters are taken straight from the form, and a missing field sets that
                // counter to 0. For example, a form without weekHitTimes stores a WeekHitTimes of
                // 0.
                bookmark.HitTimes = Request.Form.GetInt("hitTimes", 0);
                bookmark.WeekHitTimes = Request.Form.GetInt("weekHitTimes", 0);
                bookmark.DayHitTimes = Request.Form.GetInt("dayHitTimes", 0);

                bookmark.SiteCategoryID = Request.Form.GetInt("bookmarkSiteCategoryDDL", 0);

                Bookmarks.UpdateBookmark(bookmark);

                TempData["StatusMessageType"] = 1;
            }
            else
            {
                throw new PRIBENIXException(Common.ExceptionType.NoPermission);
            }
            // The redirect passes bookmarkID, sortBy and pageIndex, so the edit control is shown
            // again with StatusMessageType 1.
            return RedirectToAction("Control_EditBookmark", "ChannelBookmark", new { bookmarkID = bookmarkID, sortBy = sortBy, pageIndex = pageIndex });

        }

        /// <summary>
        /// 按照排序收藏
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult VoteForSort(int bookmarkID, BookmarkSortBy sortBy, int? pageIndex)
        {
            if (CurrentUser.IsAnonymous)
            {
                Response.Redirect(SiteUrls.Instance().Login(true),true);
            }
            else
            {
                Vote(bookmarkID);
            }

            // Only sortBy is passed on, so Control_ListBookmarksBySort receives no pageIndex and
            // shows page 1 after the vote.
            return RedirectToAction("Control_ListBookmarksBySort", new { sortBy = sortBy });
        }

        /// <summary>
        /// 收藏
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult VoteForShow(int bookmarkID)
        {
            if (CurrentUser.IsAnonymous)
            {
                Response.Redirect(SiteUrls.Instance().Login(true),true);
            }
            else
            {
                Vote(bookmarkID);
            }
            // After voting, the detail control is rendered again, and its isUserVoted test now
            // finds the new vote.
            return RedirectToAction("Control_ShowBookmark", new { bookmarkID = bookmarkID });
        }

        /// <summary>
        /// 按照标签收藏
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult VoteForTag(int bookmarkID, string tagName, int pageIndex)
        {
            if (CurrentUser.IsAnonymous)
            {
                Response.Redirect(SiteUrls.Instance().Login(true),true);
            }
            else
            {
                Vote(bookmarkID);
            }
            // Only tagName is passed on, so the tag list returns to page 1 after the vote.
            return RedirectToAction("Control_ListBookmarksByTagName", new { tagName = tagName });

        }

        /// <summary>
        /// 收藏处理
        /// </summary>
        [AcceptVerbsAttribute(HttpVerbs.Get)]
        private void Vote(int bookmarkID)
        {
            // Builds one vote from the signed-in user's id and display name. IsBacker is true,
            // which is what Control_ListBackers filters on. Callers check for anonymous users
            // before calling this.
            BookmarkVote vote = new BookmarkVote();
            vote.UserID = CurrentUser.UserID;
            vote.Author = CurrentUser.DisplayName;
            vote.BookmarkID = bookmarkID;
            vote.IsBacker = true;
            Bookmarks.Vote(vote);
        }

        /// <summary>
        /// 取得网摘的评论
        /// </summary>
        [AcceptVerbsAttribute(HttpVerbs.Get)]
        public ActionResult Control_ListBookmarkComment(int bookmarkID, int? pageIndex)
        {
            BookmarkCommentQuery query = new BookmarkCommentQuery();
            // AuditingStatusForDisplay is left null here, whereas the bookmark lists ask for
            // Approved.
            query.AuditingStatusForDisplay = null;
            query.BookmarkID = bookmarkID;
            query.SortBy = BookmarkCommentSortBy.CreateDate;
            // Comments are shown oldest first, 50 to a page. Page numbers below 2 are clamped to
            // 1.
            query.SortOrder = SortOrder.Ascending;
            query.PageSize = 50;
            query.EnablePaging = true;

            if (pageIndex.HasValue && pageIndex > 1)
            {
                query.PageIndex = pageIndex.Value;
            }
            else
            {
                query.PageIndex = 1;
            }
            PagingDataSet<BookmarkComment> comments = Bookmarks.GetBookmarkComments(query);
            // bookmarkID and the current user go to the control so it can build its comment form
            // and per-comment links.
            ViewData["bookmarkID"] = bookmarkID;

            ViewData["user"] = CurrentUser;
            return PartialView("Controls/Bookmarks/BookmarkComment.ascx", comments);
        }

        /// <summary>
        /// 添加评论
        /// </summary>
        [AcceptVerbsAttribute(HttpVerbs.Post)]
        public ActionResult CreateBookmarkComment(int bookmarkID, int pageIndex)
        {
            if (CurrentUser.IsAnonymous)
            {
                // Only anonymous visitors must pass the verification code. The posted code is
                // trimmed and compared, ignoring case under the current culture, with the value
                // that Globals reads from the request cookies.
                string verifyCode = Globals.GetVerifyCodeFromCookie(Request.Cookies);
                string rndcode = Request.Form.GetString("verifyCode", string.Empty);
                if (rndcode != null) rndcode = rndcode.Trim();
                if (!rndcode.Equals(verifyCode, StringComparison.CurrentCultureIgnoreCase))
                {
                    TempData["StatusMessageType"] = -1;
                    TempData["StatusMessageContent"] = "验证码填写不正确";
                    // On a wrong code the typed comment is kept in TempData, so the redrawn
                    // control can put it back in the form. No comment is created.
                    TempData["textComment"] = Request.Form.GetString("textComment",string.Empty).Trim();
                    return RedirectToAction("Control_ListBookmarkComment", new { bookmarkID = bookmarkID, pageIndex = pageIndex });
                }
            }

            BookmarkComment comment = new BookmarkComment();
            comment.BookmarkID = bookmarkID;
            comment.UserID = CurrentUser.UserID;
            comment.Author = CurrentUser.DisplayName;
            comment.Comment = Request.Form.GetString("textComment", string.Empty).Trim();
            // The message is chosen from AuditingStatus after CreateComment has run. Any status
            // other than Approved tells the user the comment is waiting for an administrator.
            Bookmarks.CreateComment(comment);
            if(comment.AuditingStatus != Common.AuditingStatuses.Approved)
            {
				TempData["StatusMessageContent"] = "添加评论成功，但需要管理员审核才会显示";
            }
            else
            {
				TempData["StatusMessageContent"] = "你已经成功添加评论";
            }
            TempData["StatusMessageType"] = 1;
            return RedirectToAction("Control_ListBookmarkComment", new { bookmarkID = bookmarkID, pageIndex = pageIndex });
        }


        /// <summary>
        /// 删除用户发布的评论
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult DeleteBookmarkComment(int commentID, int bookmarkID, int pageIndex)
        {
            BookmarkComment comment = Bookmarks.GetBookmarkComment(commentID);
            if (comment == null)
            {
                throw new PRIBENIXException(Common.ExceptionType.ItemNotExists);
            }
            // Allowed when the user is signed in and wrote the comment, or is a content
            // administrator. For example, signed-in user 5 may delete a comment by user 5 but not
            // one by user 7, unless user 5 is a content administrator.
            if (!(CurrentUser.IsAnonymous || comment.UserID != CurrentUser.UserID) || CurrentUser.IsContentAdministrator)
            {
                Bookmarks.DeleteComment(commentID, bookmarkID);
            }
            else
            {
                throw new PRIBENIXException(Common.ExceptionType.NoPermission);
            }

            return RedirectToAction("Control_ListBookmarkComment", new { bookmarkID = bookmarkID, pageIndex = pageIndex });
        }

        /// <summary>
        /// Approves one comment through the list-based service call and redraws the comment list.
        /// It has no AcceptVerbs attribute and is limited to content administrators.
        /// </summary>
        public ActionResult UpdateCommentAuditingStatus(int commentID, int bookmarkID, int? pageIndex)
        {
            BookmarkComment comment = Bookmarks.GetBookmarkComment(commentID);
            if (comment == null)
            {
                throw new PRIBENIXException(Common.ExceptionType.ItemNotExists);
            }
            if (CurrentUser.IsContentAdministrator)
            {
                List<int> commentIDs = new List<int>();
                commentIDs.Add(commentID);
                Bookmarks.UpdateBookmarkCommentAuditingStatuses(commentIDs, Common.AuditingStatuses.Approved);
            }
            else
            {
                throw new PRIBENIXException(Common.ExceptionType.NoPermission);
            }

            return RedirectToAction("Control_ListBookmarkComment", new { bookmarkID = bookmarkID, pageIndex = pageIndex });
        }
        #region 搜索

        /// <summary>
        /// 网摘搜索
        /// </summary>
        [AcceptVerbsAttribute(HttpVerbs.Get)]
        public ActionResult Search(int? pageIndex)
        {
            SetPageTitle("网摘搜索");

            BookmarkFullTextQuery query = new BookmarkFullTextQuery();
            // The query is rebuilt from the request's query string, which is where the POST Search
            // action puts Keyword and SearchScopeUserID.
            query.ConvertFromQueryString(Request);
            query.PageSize = 10;

            if (pageIndex.HasValue) query.PageIndex = pageIndex.Value;

            SearchResultDataSet<Bookmark> results = null;
            // An invalid query, such as one with nothing to search for, leaves results null, and
            // the search page is rendered with a null model.
            if (query.IsValid())
            {
                results = BookmarkSearch.Search(query);
            }

            // The query itself goes into ViewData so the page can show the search terms again.
            ViewData["Query"] = query;
            return View("Pages/Bookmarks/Search.aspx", results);
        }

        /// <summary>
        /// 网摘搜索
        /// </summary>
        [AcceptVerbsAttribute(HttpVerbs.Post)]
        public ActionResult Search()
        {
            RouteValueDictionary paras = new RouteValueDictionary();

            // The POST handler only moves form values into route values and redirects to the GET
            // Search, so results are served from a URL that carries the keyword.
            paras["Keyword"] = Request.Form.GetString("Keyword", string.Empty).Trim();

            //限定范围,用户空间搜索等
            int searchScopeUserID = Request.Form.GetInt("SearchScopeUserID", -1);
            // The scope is added only for positive user ids; the -1 default leaves it out of the
            // URL.
            if (searchScopeUserID > 0) paras["SearchScopeUserID"] = searchScopeUserID.ToString();

            return RedirectToAction("Search", paras);
        }

        #endregion

        /// <summary>
        /// 推荐到我的社区
        /// </summary>
        public ActionResult Control_RecommendToMyClub(string userDomainName, int bookmarkID)
        {

            // The model is the list of clubs in which the current user is the actor. These are
            // loaded before the bookmark is checked.
            ClubQuery clubsQuery = new ClubQuery();
            clubsQuery.ActorUserID = CurrentUser.UserID;
            PagingDataSet<Club.Club> joinedClubs = Clubs.GetClubs(clubsQuery);
            Bookmark bookmark = Bookmarks.GetBookmark(bookmarkID, false);
            if (bookmark != null)
            {
                ClubApplicationCommendQuery query = new ClubApplicationCommendQuery();
                query.AuditingStatus = AuditingStatuses.Approved;
                query.ThreadID = bookmarkID;
                // Collects the ids of clubs that already hold an approved recommendation of this
                // bookmark (ThreadID is the bookmark id) and passes them to the view.
                PagingDataSet<ClubApplicationCommend> clubCommends = BookmarkClubCommendManager.Instance().GetCommendedThreads(query, true);

                List<int> commendClubs = new List<int>();
                foreach (ClubApplicationCommend clubCommend in clubCommends.Records)
                {
                    if (clubCommend != null)
                    {
                        commendClubs.Add(clubCommend.ClubID);
                    }
                }
                ViewData["commendClubIDs"] = commendClubs;
            }
            else
                throw new PRIBENIXException(Common.ExceptionType.ItemNotExists);

            ViewData["bookmarkID"] = bookmarkID;
            return PartialView("Controls/Bookmarks/RecommendToMyClub.ascx", joinedClubs);
        }


        /// <summary>
        /// 推荐到指定社区
        /// </summary>
        public ActionResult RecommendBookmarkToMyClub(string userDomainName, int bookmarkID)
        {

            // The current user's existing club recommendations of this bookmark are removed first,
            // and one is then created for each checked club. The checkbox list therefore replaces
            // the earlier choice, so an unchecked club loses its recommendation.
            BookmarkClubCommendManager.Instance().DeleteCommendItemsByItemID(bookmarkID, CurrentUser.UserID);
            Bookmark bookmark = Bookmarks.GetBookmark(bookmarkID, false);
            if (bookmark == null)
            {
                throw new PRIBENIXException(Common.ExceptionType.ItemNotExists);
            }
            string clubIDs = Request.Form.GetString("clubCommendCheckBox", string.Empty);
            if (!string.IsNullOrEmpty(clubIDs))
            {

                List<int> clubIDsList = new List<int>();

                // The posted value is split on commas, and each piece must be an integer string.
                // Convert.ToInt32 throws on anything else; for example "3,x" fails on "x" after
                // club 3 has been parsed.
                string[] clubIDArray = clubIDs.Split(',');
                if (clubIDArray.Length > 0)
                {
                    foreach (string clubID in clubIDArray)
                    {

                        clubIDsList.Add(Convert.ToInt32(clubID));
                    }

                }

                if (clubIDsList.Count > 0)
                {
                    foreach (int clubID in clubIDsList)
                    {

                        // Each recommendation copies the bookmark's owner, author and title, and
                        // stores its URL and body as extended attributes. The commender is the
                        // current user.
                        ClubApplicationCommend commend = new ClubApplicationCommend();
                        commend.ThreadID = bookmarkID;
                        commend.AuthorUserID = bookmark.UserID;
                        commend.ClubID = clubID;
                        commend.Author = bookmark.Author;
                        commend.Commender = CurrentUser.DisplayName;
                        commend.CommenderUserID = CurrentUser.UserID;
                        commend.Subject = bookmark.Title;
                        commend.SetExtendedAttribute("BookmarkUrl", bookmark.BookmarkUrl);
                        commend.SetExtendedAttribute("Body", bookmark.Body);
                        BookmarkClubCommendManager.Instance().OperateThreadToClub(commend, DataProviderAction.Create);
                        // StatusMessageType 1 is set only when at least one club was checked.
                        // Submitting no clubs just clears the earlier recommendations.
                        TempData["StatusMessageType"] = 1;
                    }
                }
            }
            // The redirect goes back to the recommendation control for the same bookmark, which
            // reloads the list of clubs that now hold it.
            return RedirectToAction("Control_RecommendToMyClub", new { userDomainName = userDomainName, bookmarkID = bookmarkID });
        }

    }
}
