/*
 * Serves a user's personal bookmark space. It covers pages and partial controls for listing
 * bookmarks, managing the user's tags and categories, creating, updating and deleting bookmarks,
 * voting, and recommending bookmarks to clubs. Most actions resolve the space's owner with
 * GetCurrentDomainUser(userDomainName), fill in a query or entity, hand it to a manager such as
 * Bookmarks, UserBookmarkTagManager, UserBookmarkCategoryManager or BookmarkClubCommendManager,
 * and then render a view or redirect. The full-page actions only set a title and return a view
 * without a model, while the Control_ actions return partial views with data. POST and delete
 * actions redirect to a Control_ GET action and pass status text through TempData. Listings let
 * the domain owner see private bookmarks, and everyone else sees public ones only.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Mvc;
using System.Text;
using DalroNia.Application;
using DalroNia.Club;
using DalroNia.Common;
using DalroNia.Common.Controllers;
using DalroNia.Configuration;
using DalroNia.Utils;
using DalroNia.Web;
using DalroNia.Bookmark;
using System.Web.Routing;

namespace DalroNia.Bookmark.Controllers
{
    /// <summary>
    /// 网摘频道页面
    /// </summary>
    public class BookmarkController : UserDomainControllerBase
    {
        #region Home
        /// <summary>
        /// 网摘首页
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <returns></returns>
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = false)]
        [UserVisitAndUserDomainHitTimeAttribute]
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Home(string userDomainName)
        {
            // The title is built from the display name of the space's owner, not of the visitor.
            // The view gets no model.
            SetPageTitle(userDomainName, string.Format("{0}的网摘", GetCurrentDomainUser(userDomainName).DisplayName));
            return View("Pages/Bookmarks/Home.aspx");
        }
        #endregion

        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Search(string userDomainName)
        {
            // The user is resolved before redirecting, so the search always carries a real user
            // ID. An unknown domain name ends here with a UserNotFoundException.
            User user = GetCurrentDomainUser(userDomainName);

            if (user == null)
                throw new PRIBENIXException(ExceptionType.UserNotFoundException);

            //跳转ChannelBookmarkController
            RouteValueDictionary routeValues = new RouteValueDictionary();
            // A missing Keyword field becomes an empty string. The value is trimmed before it is
            // passed on.
            routeValues["Keyword"] = Request.Form.GetString("Keyword", string.Empty).Trim();
            // The ID goes as a string route value. MVC appends route values the target route does
            // not use to the query string of the redirect URL.
            routeValues["SearchScopeUserID"] = user.UserID.ToString();

            // The search itself runs in ChannelBookmarkController, which receives the keyword
            // narrowed to this user's ID.
            return this.RedirectToAction("Search", "ChannelBookmark",routeValues);
        }
        #region 网摘标签

        #region 判断用户标签管理权限并计算永久链接
        /// <summary>
        /// Renders the tag cloud for the space. The same tag list serves both visitors and
        /// managers.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = false)]
        public ActionResult Control_UserTagMap(string userDomainName)
        {
            // isManage is set only for the domain owner or a content administrator. For any other
            // visitor the key is left unset.
            if (IsUserDomainOwner(userDomainName) ||  this.CurrentUser.IsContentAdministrator)
            {
                ViewData["isManage"] = true;
            }
            // The model comes from GetUserTags, which throws when the domain user cannot be found.
            return PartialView("Controls/Bookmarks/UserTagMap.ascx", GetUserTags(userDomainName));
        }
        #endregion

        #region 获得当前用户网摘标签

        /// <summary>
        /// 获得当前用户标签
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <returns></returns>
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = false)]
        [AcceptVerbs(HttpVerbs.Get)]
        private List<UserTag> GetUserTags(string userDomainName)
        {
            // Shared helper for Control_UserTagMap and Control_ManageUserTags. Because it is
            // private, MVC does not route requests to it as an action.
            User currentUser = this.GetCurrentDomainUser(userDomainName);

            // An unknown domain name throws ArgumentException here instead of reaching the tag
            // manager with a null user.
            if (currentUser == null)
            {
                throw new ArgumentException("用户不存在");
            }

            //更改获得用户标签集合的方法
            List<UserTag> _userTags = UserBookmarkTagManager.Instance().GetUserTags(currentUser.UserID);

            // The list comes straight from the tag manager for the resolved user's ID, with no
            // further filtering.
            return _userTags;
        }

        #endregion

        #region 显示管理标签页
        /// <summary>
        /// 显示用户管理标签的数据列表
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = true)]
        public ActionResult Control_ManageUserTags(string userDomainName)
        {
            // Only the owner or an administrator reaches this list, because of
            // RequireOwnerOrAdministrator = true. The tags come from the same helper as the tag
            // cloud.
            return PartialView("Controls/Bookmarks/ManageUserTags.ascx", GetUserTags(userDomainName));
        }
        #endregion

        #region 显示编辑标签表单

        /// <summary>
        /// 编辑标签
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <param name="tagID"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = false)]
        public ActionResult Control_EditUserTag(string userDomainName, int? tagID)
        {
            // This form serves both create and edit. A null or non-positive tagID leaves a blank
            // UserTag. For example, tagID=0 renders an empty create form, and tagID=12 loads tag
            // 12.
            User currentUser = this.GetCurrentDomainUser(userDomainName);
            
            UserTag userTag = new UserTag();
            if (tagID.HasValue && tagID.Value > 0)
            {
                // The lookup is scoped by both the tag ID and the domain user's ID. A tag
                // belonging to another user therefore comes back null rather than being shown.
                userTag = UserBookmarkTagManager.Instance().GetUserTag(tagID.Value, currentUser.UserID);
                if (userTag == null)
                    throw new ArgumentException(string.Format("{0}标签不存在", tagID));

                // A second ownership check runs on the loaded tag's UserID, on top of the scoped
                // lookup.
                this.ValidateItemOwner(userTag.UserID);

            }

            // For create, the view receives the fresh UserTag built above.
            return PartialView("Controls/Bookmarks/EditUserTag.ascx", userTag);
        }

        #endregion

        #region 管理网摘标签
        /// <summary>
        /// 管理网摘标签
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = true)]
        public ActionResult ManageBookmarkUserTags(string userDomainName)
        {
            SetPageTitle(userDomainName, "管理标签");
            return View("Pages/Bookmarks/ManageBookmarkUserTags.aspx");
        }
        #endregion

        #region 创建或更新用户标签

        /// <summary>
        /// 创建或更新用户标签
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <param name="tagID"></param>
        /// <returns></returns>
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = true)]
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult CreateUpdateUserTag(string userDomainName, int? tagID)
        {
            // There are two paths. A positive tagID renames one existing tag. Otherwise the posted
            // text is split into several new tags.
            User currentUser = this.GetCurrentDomainUser(userDomainName);
            
            UserTag userTag = null;
            if (tagID.HasValue && tagID.Value > 0)
            {
                // A tag that is not found for this user is skipped silently. userTag then stays
                // null and the redirect below falls back to an empty form.
                userTag = UserBookmarkTagManager.Instance().GetUserTag(tagID.Value,currentUser.UserID);
                if (userTag != null)
                {
                    this.ValidateItemOwner(userTag.UserID);
                    // For a rename, the posted name is trimmed and passed through StringUtils.Trim
                    // with a limit of 30. New tags created below use a limit of 8.
                    userTag.TagName = Utils.StringUtils.Trim(Request.Form.GetString("tagName", string.Empty).Trim(), 30, string.Empty);
                    UserBookmarkTagManager.Instance().UpdateUserTag(userTag);
                    TempData["StatusMessageType"] = StatusMessageType.OperateSucceed;
                }
            }
            else
            {
                // UserTagManager.SplitCharacters decides which characters separate tags. Empty
                // pieces between adjacent separators are dropped by RemoveEmptyEntries.
                string[] tagNames = Request.Form.GetString("tagName", string.Empty).Split(UserTagManager.SplitCharacters, StringSplitOptions.RemoveEmptyEntries);
                if (tagNames != null && tagNames.Length > 0)
                {
                    foreach (string tag in tagNames)
                    {
                        if (!string.IsNullOrEmpty(tag))
                        {
                            // Each piece gets its own UserTag. After the loop, userTag holds the
                            // last one created. For example, posting "a,b" creates two tags and
                            // redirects to the edit form of "b".
                            userTag = new UserTag();
                            userTag.UserID = currentUser.UserID;
                            userTag.TagName = Utils.StringUtils.Trim(tag.Trim(), 8, string.Empty);
                            UserBookmarkTagManager.Instance().CreateUserTag(userTag);
                            // The status is written once per created tag. Only the final value
                            // matters, and it is the same each time.
                            TempData["StatusMessageType"] = StatusMessageType.OperateSucceed;
                        }
                    }
                }
            }

            // This is reached when nothing was updated or created. A blank UserTag lets the
            // redirect below read a TagID without dereferencing null.
            if (userTag == null)
            {
                userTag = new UserTag();
            }

            // Redirecting to the GET form makes a browser refresh re-request the form instead of
            // re-posting the tag data.
            return RedirectToAction("Control_EditUserTag", new { userDomainName = userDomainName, tagID = userTag.TagID });
        }
        #endregion

        #region 删除用户标签
        /// <summary>
        /// 删除用户标签
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <param name="tagID"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = true)]
        public ActionResult DeleteUserTag(string userDomainName, int tagID)
        {
            // Deletion is keyed by tag ID and the domain user's ID. It runs on a GET request and
            // has no existence check before the delete call.
            User currentUser = this.GetCurrentDomainUser(userDomainName);
            
            // Whether a missing or foreign tag is ignored or raises an error is left to
            // UserBookmarkTagManager.
            UserBookmarkTagManager.Instance().DeleteUserTag(tagID, currentUser.UserID);
            // Returns to the tag management list, which re-reads the tags and so no longer shows
            // the deleted one.
            return RedirectToAction("Control_ManageUserTags", new { userDomainName = userDomainName });
        }
        #endregion
        #endregion

        /// <summary>
        /// 按分类列出用户网摘
        /// </summary>
        /// <returns></returns>
        [UserVisitAndUserDomainHitTimeAttribute]
        [AcceptVerbs(HttpVerbs.Get)]
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = false)]
        public ActionResult ListUserBookmarksByCategory(string userDomainName, int categoryID)
        {
            // As on Home, the title names the space's owner.
            SetPageTitle(userDomainName, string.Format("{0}的网摘", GetCurrentDomainUser(userDomainName).DisplayName));
            // The category ID is only handed to the view. No bookmarks are loaded here.
            ViewData["categoryID"] = categoryID;
            return View("Pages/Bookmarks/ListUserBookmarksByCategory.aspx");
        }

        #region 用网摘个人主页名片块使用的方法

        /// <summary>
        /// 列出用户最新的网摘
        /// </summary>
        /// <returns></returns>
        public ActionResult Control_ListBookmarksBlock(string userDomainName)
        {
            // Builds the small "latest bookmarks" block for the owner's profile card. This action
            // has no authorization attribute of its own.
            User currentDomainUser = this.GetCurrentDomainUser(userDomainName);
           
            UserBookmarkQuery userBookmarksQuery = new UserBookmarkQuery();

            userBookmarksQuery.UserID = currentDomainUser.UserID;

            // A null IsPublic means no visibility filter, so the owner sees private and public
            // bookmarks alike. Visitors get IsPublic = true.
            if (IsUserDomainOwner(userDomainName))
                userBookmarksQuery.IsPublic = null;
            else
                userBookmarksQuery.IsPublic = true;//当前登录用户不是域所有用户，则只能擦寻公开的

            // Tags are not loaded for this compact block, unlike the full listings below.
            userBookmarksQuery.IncludeTags = false;
            userBookmarksQuery.SortBy = UserBookmarkSortBy.CreatedTime;
            userBookmarksQuery.SortOrder = SortOrder.Descending;
            // PageSize still limits the result to 5 even though paging is switched off on the next
            // line.
            userBookmarksQuery.PageSize = 5;
            userBookmarksQuery.EnablePaging = false;//因为在列出用户最新的几条网摘的时候，采取了不分页的方法，提升程序执行的效率

            // The result is the five most recent bookmarks by creation time, newest first.
            PagingDataSet<UserBookmark> lastestUserBookmarks = Bookmarks.GetUserBookmarks(userBookmarksQuery);

            // This compares the domain user's ID with the logged-in user's ID. The visibility
            // filter above uses IsUserDomainOwner instead.
            if (currentDomainUser.UserID == this.CurrentUser.UserID)
            {
                //如果用户是当前用户，则点击编辑链接指向管理页
                ViewData["isOwner"] = true;
            }
            // The view receives the PagingDataSet directly as its model.
            return PartialView("Controls/Bookmarks/ListBookmarksBlock.ascx", lastestUserBookmarks);
        }
        #endregion

        #region 列出用户网摘
        /// <summary>
        /// 列出用户网摘
        /// </summary>
        /// <returns></returns>
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = false)]
        [AcceptVerbs(HttpVerbs.Get)]
        [UserVisitAndUserDomainHitTimeAttribute]
        public ActionResult ListUserBookmarksByTag(string userDomainName, string tagName, int? pageIndex)
        {
            //增加的 对关键词进行过滤
            if (!string.IsNullOrEmpty(tagName))
                tagName = tagName.Replace('<', ' ').Replace('>', ' ').Replace("%3C", "&lt;").Replace("%3E", "&gt;");

            // The tag name is sanitised above before it is used as the page title. '<' and '>'
            // become spaces and encoded %3C/%3E become HTML entities. For example, "a<b%3E"
            // becomes "a b&gt;".
            SetPageTitle(userDomainName, tagName);//标签名获得文章

            // The listing itself is filled by Control_ListUserBookmarksByTag. This action only
            // sets the title.
            return View("Pages/Bookmarks/ListUserBookmarksByTag.aspx");
        }
        #endregion

        #region 列出网站网摘的控件，在控件内完成数据查询和绑定
        /// <summary>
        /// 列出网摘的控件，在控件内完成数据查询和绑定
        /// </summary>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = false)]
        public ActionResult Control_ListBookmarks(string userDomainName, int pageIndex, int? categoryID)
        {
            // Renders one page of the space's bookmarks. It can be narrowed to one of the user's
            // categories and marks which of them the viewer has voted for.
            User domainUser = this.GetCurrentDomainUser(userDomainName);
            
            ViewData["title"] = string.Format("{0}的网摘", domainUser.DisplayName);

            #region 列出用户对当前用户网摘的投票

            // Stays null for anonymous visitors, so the view receives a null userVotes entry.
            PagingDataSet<BookmarkVote> bookmarkVotes = null;
            if (!this.CurrentUser.IsAnonymous)
            {
                // Fetches the viewer's own votes, not votes on this space. Up to 500 of the most
                // recent are taken, unpaged, for the view to match against bookmark IDs.
                BookmarkVoteQuery userBookmarkVoteQuery = new BookmarkVoteQuery();
                userBookmarkVoteQuery.UserID = this.CurrentUser.UserID;
                userBookmarkVoteQuery.SortBy = BookmarkVoteSortBy.CreatedDate;
                userBookmarkVoteQuery.SortOrder = SortOrder.Descending;
                userBookmarkVoteQuery.PageSize = 500;//取500条足够了
                userBookmarkVoteQuery.EnablePaging = false;

                bookmarkVotes = Bookmarks.GetBookmarkVotes(userBookmarkVoteQuery);

            }
            // Stored even when null, so the key is present for every request.
            ViewData["userVotes"] = bookmarkVotes;
            #endregion

            UserBookmarkQuery userBookmarksQuery = new UserBookmarkQuery();

            userBookmarksQuery.UserID = domainUser.UserID;

            // Only a positive category narrows the results. Null, 0 and -1 all list every
            // category.
            if (categoryID != null && categoryID > 0)
                userBookmarksQuery.UserCategoryID = categoryID.Value;

            // The same visibility rule applies as elsewhere: the domain owner sees private
            // bookmarks too, and others see public ones only.
            if (IsUserDomainOwner(userDomainName))
                userBookmarksQuery.IsPublic = null;//如果当前登录用户是域所有者，则找出对他公开的和对他不公开的
            else
                userBookmarksQuery.IsPublic = true;//如果当前登录用户不是域所有者，则只能找对他公开的
            userBookmarksQuery.IncludeTags = true;
            userBookmarksQuery.SortBy = UserBookmarkSortBy.CreatedTime;
            userBookmarksQuery.SortOrder = SortOrder.Descending;
            // This listing shows 10 bookmarks per page. The by-tag listing uses 15 and the manage
            // listing 20.
            userBookmarksQuery.PageSize =10;
            // Page numbers below 1 are clamped. For example, pageIndex 0 or -2 becomes 1, and 3
            // stays 3.
            userBookmarksQuery.PageIndex = pageIndex > 1 ? pageIndex : 1;

            PagingDataSet<UserBookmark> userBookmarksQueryResult = Bookmarks.GetUserBookmarks(userBookmarksQuery);
            // The same ListBookmarks.ascx partial also serves the by-tag listing below.
            return PartialView("Controls/Bookmarks/ListBookmarks.ascx", userBookmarksQueryResult);
        }
        #endregion

        #region 通过标签查看当前用户的网摘
        /// <summary>
        /// 根据标签查看网摘条目
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <param name="tagName"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = false)]
        public ActionResult Control_ListUserBookmarksByTag(string userDomainName, string tagName, int pageIndex)
        {
            //增加的 对关键词进行过滤
            if (!string.IsNullOrEmpty(tagName))
                tagName = tagName.Replace('<', ' ').Replace('>', ' ').Replace("%3C", "&lt;").Replace("%3E", "&gt;");

            #region 列出用户对当前用户网摘的投票

            // The vote lookup matches Control_ListBookmarks: the viewer's latest 500 votes, or
            // null for anonymous visitors.
            PagingDataSet<BookmarkVote> bookmarkVotes = null;
            if (!this.CurrentUser.IsAnonymous)
            {
                BookmarkVoteQuery userBookmarkVoteQuery = new BookmarkVoteQuery();
                userBookmarkVoteQuery.UserID = this.CurrentUser.UserID;
                userBookmarkVoteQuery.SortBy = BookmarkVoteSortBy.CreatedDate;
                userBookmarkVoteQuery.SortOrder = SortOrder.Descending;
                userBookmarkVoteQuery.PageSize = 500;//取500条足够了
                userBookmarkVoteQuery.EnablePaging = false;

                bookmarkVotes = Bookmarks.GetBookmarkVotes(userBookmarkVoteQuery);

            }
            // Always assigned, so the shared partial finds the key whether or not anyone is logged
            // in.
            ViewData["userVotes"] = bookmarkVotes;
            #endregion

            // Resolved after the vote lookup. The two steps do not depend on each other.
            User domainUser = this.GetCurrentDomainUser(userDomainName);
            // Fixed at -1, so the category test below never adds a filter. Tag listings span all
            // of the user's categories.
            int? categoryID = -1;
            // With no tag name, no title is set in ViewData.
            if (!string.IsNullOrEmpty(tagName))
                ViewData["title"] = tagName;
            UserBookmarkQuery userBookmarksQuery = new UserBookmarkQuery();
            userBookmarksQuery.UserID = domainUser.UserID;

            if (categoryID != null && categoryID > 0)
                userBookmarksQuery.UserCategoryID = categoryID.Value;

            // Filtering uses the sanitised tag name from above. An empty name lists all visible
            // bookmarks.
            if (!string.IsNullOrEmpty(tagName))
                userBookmarksQuery.TagName = tagName;

            if (IsUserDomainOwner(userDomainName))
                userBookmarksQuery.IsPublic = null;//如果当前登录用户是域所有者，则找出对他公开的和对他不公开的
            else
                userBookmarksQuery.IsPublic = true;//如果当前登录用户不是域所有者，则只能找对他公开的
            userBookmarksQuery.IncludeTags = true;
            userBookmarksQuery.SortBy = UserBookmarkSortBy.CreatedTime;
            userBookmarksQuery.SortOrder = SortOrder.Descending;
            // This listing shows 15 per page. The page clamping is the same as in
            // Control_ListBookmarks.
            userBookmarksQuery.PageSize = 15;
            userBookmarksQuery.PageIndex = pageIndex > 1 ? pageIndex : 1;

            PagingDataSet<UserBookmark> userBookmarksQueryResult = Bookmarks.GetUserBookmarks(userBookmarksQuery);
            // The logged-in user is passed along for the partial, in addition to the vote list.
            ViewData["user"] = this.CurrentUser;
            return PartialView("Controls/Bookmarks/ListBookmarks.ascx", userBookmarksQueryResult);
        }
        #endregion

        #region 增加网摘编辑表单
        /// <summary>
        /// 显示编辑用户网摘的类型
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <param name="bookmarkID"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = true)]
        public ActionResult EditUserBookmark(string userDomainName, int? bookmarkID)
        {
            // Serves both add and edit for a bookmark. The domain user is passed to the view.
            User currentUser = this.GetCurrentDomainUser(userDomainName);
            ViewData["currentDomainUser"] = currentUser;
            
            // Starts from a blank UserBookmark for the add form. It is replaced when a positive
            // bookmarkID is given.
            UserBookmark userBookmark = new UserBookmark();
            if (bookmarkID.HasValue && bookmarkID.Value > 0)
            {
                SetPageTitle(userDomainName, "更新网摘");
                // The second argument is passed as true here and in CreateUpdateBookmark, but as
                // false in DeleteBookmark.
                userBookmark = Bookmarks.GetUserBookmark(bookmarkID.Value, true);
                if (userBookmark == null)
                    throw new PRIBENIXException(ExceptionType.ApplicationProductNotExist);

                // Even with the owner-or-administrator attribute, the loaded bookmark must belong
                // to the acting user according to ValidateItemOwner.
                this.ValidateItemOwner(userBookmark.UserID);

            }
            else
            {
                SetPageTitle(userDomainName, "添加网摘");
            }

            #region 列出我可用来发布产品的需要开启网摘的版块
            // Lists clubs where the logged-in user is the actor, so the form can offer them as
            // recommendation targets.
            ClubQuery ClubQuery = new ClubQuery();
            ClubQuery.ActorUserID = this.CurrentUser.UserID;
            PagingDataSet<DalroNia.Club.Club> myClubs = Clubs.GetClubs(ClubQuery);
            #endregion

            #region 检查该产品是否已经在某些版块被我推荐过
            // For an existing bookmark, the underlying Bookmark record is checked, not the
            // UserBookmark. Its ID comes from userBookmark.BookmarkID, which differs from
            // UserBookmarkID.
            if (bookmarkID.HasValue && bookmarkID.Value > 0)
            {
                Bookmark bookmark = Bookmarks.GetBookmark(userBookmark.BookmarkID, false);
                if (bookmark != null)
                {
                    ClubApplicationCommendQuery queryCommend = new ClubApplicationCommendQuery();
                    // Only approved recommendations (AuditingStatuses.News) made by this user
                    // count as already recommended.
                    queryCommend.AuditingStatus = AuditingStatuses.News;//审核通过的
                    queryCommend.ThreadID = userBookmark.BookmarkID;
                    queryCommend.CommenderUserID = currentUser.UserID;
                    PagingDataSet<ClubApplicationCommend> commends = BookmarkClubCommendManager.Instance().GetCommendedThreads(queryCommend, true);
                    List<int> commendClubIDs = new List<int>();
                    foreach (ClubApplicationCommend commend in commends.Records)
                    {
                        if (commend != null)
                        {
                            commendClubIDs.Add(commend.ClubID);
                        }
                    }
                    // The club IDs let the view tell which of myClubs already carry this bookmark.
                    ViewData["commendClubIDs"] = commendClubIDs;
                }
                else
                {
                    // A UserBookmark whose base Bookmark record is gone is treated as not
                    // existing.
                    throw new PRIBENIXException(ExceptionType.ApplicationProductNotExist);
                }
            }

            #endregion
            ViewData["myClubs"] = myClubs;

            // Builds a comma list with a trailing comma. For example, tags "news" and "tech" give
            // "news,tech,". A new bookmark's tag list gives an empty string.
            string tagList = string.Empty;
            foreach (UserTag tag in userBookmark.UserTags)
            {
                tagList += tag.TagName + ",";
            }
            ViewData["tagList"] = tagList;

            // Site-wide categories of the bookmark application are offered only when at least one
            // root category exists.
            List<SiteCategory> rootSiteCategories = SiteCategories.Instance(ApplicationIDs.Instance().Bookmark()).GetRoots();
            if (rootSiteCategories.Count > 0)
            {
                ViewData["rootSiteCategories"] = true;
                // Depth is the configured SiteCategoryLevel minus one. For example, a level of 3
                // gives a depth of 2.
                ViewData["Depth"] = BookmarkConfiguration.Instance().SiteCategoryLevel - 1;
            }
            // The view gets the loaded or blank bookmark as its model.
            return View("Pages/Bookmarks/EditUserBookmark.aspx", userBookmark);
        }
        #endregion

        #region UserCategoryDropDownList
        /// <summary>
        /// 下拉菜单，列出用户的分类
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <param name="selectedCategoryID"></param> 
        /// <returns></returns>
        public ActionResult Control_UserCategoryDropDownList(string userDomainName, int? selectedCategoryID)
        {
            // Supplies the category drop-down. It has no authorization or verb attributes of its
            // own.
            User currentUser = this.GetCurrentDomainUser(userDomainName);
           

            // Lists the categories of the space's owner, not of the logged-in user.
            List<UserCategory> userCategories = UserBookmarkCategoryManager.Instance().GetUserCategories(currentUser.UserID);

            // The selection goes into TempData only when it is positive.
            // Control_ListUserCategories and Control_ManageUserCategories remove this key when
            // they find it.
            if (selectedCategoryID != null && selectedCategoryID.Value > 0)
            {
                TempData["selectedCategoryID"] = selectedCategoryID.Value;
            }
            // The model is the category list. The selected ID is read from TempData.
            return PartialView("Controls/Bookmarks/UserCategoryDropDownList.ascx", userCategories);
        }
        #endregion 


        #region 管理网摘
        /// <summary>
        /// 管理网摘
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = true)]
        public ActionResult ManageBookmarks(string userDomainName)
        {
            // Only sets the title. The bookmark list comes from Control_ManageBookmarks.
            SetPageTitle(userDomainName, "管理网摘");
            return View("Pages/Bookmarks/ManageBookmarks.aspx");
        }

        /// <summary>
        /// 在控件内加载数据，分页显示，批量管理网摘
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = true)]
        public ActionResult Control_ManageBookmarks(string userDomainName,int? pageIndex)
        {
            // Lists every bookmark of the owner for bulk management, 20 per page, newest first,
            // with tags loaded.
            User currentUser = this.GetCurrentDomainUser(userDomainName);
            UserBookmarkQuery userBookmarksQuery = new UserBookmarkQuery();

            userBookmarksQuery.UserID = currentUser.UserID;
            userBookmarksQuery.SortBy = UserBookmarkSortBy.CreatedTime;
            userBookmarksQuery.SortOrder = SortOrder.Descending;
            userBookmarksQuery.IncludeTags = true;

            // Null or values up to 1 give page 1. For example, pageIndex=4 stays 4 and null
            // becomes 1.
            if (pageIndex != null && pageIndex.Value > 1)
                userBookmarksQuery.PageIndex = pageIndex.Value;
            else
                userBookmarksQuery.PageIndex = 1;

            userBookmarksQuery.PageSize = 20;//增加管理网摘每页显示的PageSize
            // Null disables the visibility filter, so private bookmarks appear here as well.
            userBookmarksQuery.IsPublic = null;//不论是否对用户公开，都列出来

            PagingDataSet<UserBookmark> userBookmarksQueryResult = Bookmarks.GetUserBookmarks(userBookmarksQuery);
            // This partial provides the checkbox group read by DeleteBookmarks.
            return PartialView("Controls/Bookmarks/ManageBookmarks.ascx", userBookmarksQueryResult);
        }
        #endregion

        #region 创建或删除网摘
        /// <summary>
        /// 在用户个人主页创建或更新网摘
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <param name="bookmarkID"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = true)]
        public ActionResult CreateUpdateBookmark(string userDomainName, int? bookmarkID)
        {
            // Handles both add and edit. A positive bookmarkID edits an existing bookmark,
            // otherwise a new one is built from the posted URL.
            User currentUser = this.GetCurrentDomainUser(userDomainName);
            UserBookmark userBookmark;
            if (bookmarkID.HasValue && bookmarkID.Value > 0)
            {
                // The bookmark is loaded with the same flag as in EditUserBookmark. A missing one
                // throws BookmarkItemNotExist.
                userBookmark = Bookmarks.GetUserBookmark(bookmarkID.Value, true);
                if (userBookmark == null)
                    throw new PRIBENIXException(ExceptionType.BookmarkItemNotExist);

                // Ownership is checked before any posted field is applied.
                this.ValidateItemOwner(userBookmark.UserID);

            }
            else
            {
                // The URL is read only when creating. On edit, the stored URL is kept whatever the
                // form contains.
                string bookmarkUrl = Request.Form.GetString("bookmarkUrl", string.Empty).Trim();
                // A URL this user already saved stops creation. A hint message is set and the user
                // is sent back to an empty add form, with nothing saved.
                if (Bookmarks.UrlIsExist(bookmarkUrl, currentUser.UserID))
                {
                    TempData["StatusMessageContent"] = "您已经收藏该网摘，无需再次收藏";
                    TempData["StatusMessageType"] = StatusMessageType.Hint;
                    return RedirectToAction("EditUserBookmark", new { userDomainName = userDomainName, bookmarkID = 0 });
                }
                userBookmark = new UserBookmark();
                userBookmark.UserID = currentUser.UserID;
                // The author name is copied from the owner's display name at creation time.
                userBookmark.Author = currentUser.DisplayName;
                userBookmark.BookmarkUrl = bookmarkUrl;
            }
            // These fields are overwritten on both add and edit. An absent field becomes an empty
            // string.
            userBookmark.Title = Request.Form.GetString("title", string.Empty).Trim();
            userBookmark.ThumbnailUrl = Request.Form.GetString("thumbnailUrl", string.Empty).Trim();
            userBookmark.Body = Request.Form.GetString("body", string.Empty).Trim();
            // A missing isPublic field counts as public, and a missing star rating counts as 0.
            userBookmark.IsPublic = Request.Form.GetBool("isPublic", true);
            userBookmark.Rate = Request.Form.GetInt("star", 0);
            List<int> tagIDList = new List<int>();
            // Tags come from the itemTag field and are split on the same SplitCharacters as in
            // CreateUpdateUserTag.
            string[] Tags = Request.Form.GetString("itemTag",string.Empty).Split(UserTagManager.SplitCharacters, StringSplitOptions.RemoveEmptyEntries);
            if (Tags != null && Tags.Length > 0)
            {
                foreach (string tagName in Tags)
                {
                    // A name with no existing tag for this user creates one, and its ID comes from
                    // CreateUserTag's return value. Otherwise the existing tag's ID is reused.
                    // Either way, each name adds exactly one ID.
                    if (UserBookmarkTagManager.Instance().GetUserTag(tagName, currentUser.UserID) == null)
                    {
                        UserTag newTag = new UserTag();
                        newTag.TagName = tagName.Trim();
                        newTag.UserID = currentUser.UserID;
                        tagIDList.Add(UserBookmarkTagManager.Instance().CreateUserTag(newTag));
                    }
                    else
                    {
                        // The tag is looked up a second time here to read its TagID.
                        tagIDList.Add(UserBookmarkTagManager.Instance().GetUserTag(tagName, currentUser.UserID).TagID);
                    }
                }
            }

            //添加或者更新网摘时关联的分类
            userBookmark.UserCategoryID = Request.Form.GetInt("bookmarkUserCategoryDDL", -1);
            // On edit, the order is: replace the tag links, drop this user's existing club
            // recommendations for the bookmark, then save it with its current site category.
            if (bookmarkID.HasValue && bookmarkID.Value > 0)
            {
                // The tag links are replaced with tagIDList. An empty tag field gives an empty
                // list.
                UserBookmarkTagManager.Instance().UpdateUserTagsOfItem(userBookmark.UserBookmarkID, tagIDList);
                BookmarkClubCommendManager.Instance().DeleteCommendItemsByItemID(userBookmark.BookmarkID, this.CurrentUser.UserID);
                // The site category is taken from the loaded Bookmark, so editing cannot move a
                // bookmark to another site category.
                Bookmarks.UpdateUserBookmark(userBookmark, userBookmark.Bookmark.SiteCategoryID);
                TempData["StatusMessageType"] = StatusMessageType.OperateSucceed;
                // The message contains an HTML link built from SiteUrls.ShowBookmark with the base
                // bookmark ID.
                TempData["StatusMessageContent"] = string.Format("更新网摘成功，<a target=\"_blank\" href=\"{0}\">查看该网摘</a>", SiteUrls.Instance().ShowBookmark(userBookmark.BookmarkID));
            }
            else
            {
                // A missing site category field gives 0. The optional comment is formatted by
                // Formatter.FormatPlainTextComment before it is stored with the new bookmark.
                int siteCategoryID = Request.Form.GetInt("bookmarkSiteCategoryDDL", 0);
                string comment = Formatter.FormatPlainTextComment(Request.Form.GetString("comment", string.Empty).Trim());
                Bookmarks.CreateUserBookmark(userBookmark, siteCategoryID, comment);
                // Tag links are written after CreateUserBookmark, because they use the
                // UserBookmarkID read from the entity after that call.
                UserBookmarkTagManager.Instance().UpdateUserTagsOfItem(userBookmark.UserBookmarkID, tagIDList);

                TempData["StatusMessageType"] = StatusMessageType.OperateSucceed;
                // After creation, an auditing status other than News means the bookmark waits for
                // an administrator. The message then offers no link.
                if (userBookmark.AuditingStatus != AuditingStatuses.News)
                {
                    TempData["StatusMessageContent"] = string.Format("创建网摘成功，但需要管理员审核才会显示。");
                }
                else
                {
                    TempData["StatusMessageContent"] = string.Format("创建网摘成功，<a target=\"_blank\" href=\"{0}\">查看该网摘</a>", SiteUrls.Instance().ShowBookmark(userBookmark.BookmarkID));
                }
            }

            // Set just before the redirect below.
            ViewData["currentDomainUser"] = currentUser;
            #region 推荐到版块

            // Any checked clubs are recommended after the save, on both add and edit. On edit, the
            // earlier recommendations were removed above.
            string paramClubIDs = Request.Form.GetString("clubCommendCheckBox", string.Empty);
            if (!String.IsNullOrEmpty(paramClubIDs))
            {
                List<int> commendClubIDs = new List<int>();
                // The IDs arrive as one comma-separated string. Convert.ToInt32 throws
                // FormatException on an empty or non-numeric piece, for example from "3,,5".
                string[] splissTemp = paramClubIDs.Split(',');//由Javascript封装成数组

                if (splissTemp.Length > 0)
                {
                    foreach (string tempClubID in splissTemp)
                    {
                        // Each piece becomes a club ID in the order posted. A duplicate ID is
                        // added twice.
                        commendClubIDs.Add(System.Convert.ToInt32(tempClubID));
                    }
                }

                if (commendClubIDs.Count > 0)
                {
                    foreach (int clubID in commendClubIDs)
                    {
                        ClubApplicationCommend clubApplicationCommend = new ClubApplicationCommend();
                        // ThreadID holds the base Bookmark ID, which is also what the edit page
                        // queries when it looks for earlier recommendations.
                        clubApplicationCommend.ThreadID = userBookmark.BookmarkID;
                        clubApplicationCommend.AuthorUserID = userBookmark.UserID;
                        clubApplicationCommend.ClubID = clubID;
                        clubApplicationCommend.Author = userBookmark.Author;
                        clubApplicationCommend.Commender = this.CurrentUser.DisplayName;
                        clubApplicationCommend.CommenderUserID = this.CurrentUser.UserID;
                        clubApplicationCommend.Subject = userBookmark.Title;
                        // One recommendation record is created per listed club, with the logged-in
                        // user as commender.
                        BookmarkClubCommendManager.Instance().OperateThreadToClub(clubApplicationCommend, DataProviderAction.Create);
                    }
                }
            }
            #endregion
            // Returns to the edit form for the saved bookmark using its UserBookmarkID. The status
            // message travels in TempData.
            return RedirectToAction("EditUserBookmark", new { userDomainName = userDomainName, bookmarkID = userBookmark.UserBookmarkID });
        }


        /// <summary>
        /// 删除网摘
        /// </summary>
        /// <param name="bookmarkID"></param>
        /// <param name="userDomainName"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = true)]
        public ActionResult DeleteBookmark(int bookmarkID, string userDomainName, int? pageIndex)
        {
            // Deletes a single bookmark from the listing, then re-renders the listing partial at
            // the same page.
            UserBookmark bookmark = Bookmarks.GetUserBookmark(bookmarkID, false);
            
            if (bookmark == null)
            {
                throw new PRIBENIXException(ExceptionType.BookmarkItemNotExist);

            }
            // Ownership is checked against the loaded bookmark's UserID before deleting.
            this.ValidateItemOwner(bookmark.UserID);

            // The delete is keyed by the bookmark owner's ID and the given ID.
            Bookmarks.DeleteUserBookmark(bookmark.UserID, bookmarkID);
            // A missing page index becomes 1, so the .Value read below is set.
            pageIndex = pageIndex == null ? 1 : pageIndex.Value;
            // Convert.ToInt32 turns a missing categoryID query value (null) into 0, and 0 applies
            // no category filter in Control_ListBookmarks. A non-numeric value throws
            // FormatException.
            return RedirectToAction("Control_ListBookmarks", new { userDomainName = userDomainName, pageIndex = pageIndex.Value, categoryID = System.Convert.ToInt32(Request.QueryString["categoryID"]) });
        }

        /// <summary>
        /// 删除多个网摘
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = true)]
        public ActionResult DeleteBookmarks(string userDomainName)
        {
            // Deletes every bookmark ID ticked in the management list.
            User currentUser = this.GetCurrentDomainUser(userDomainName);
            
            // A missing or empty field skips the loop and deletion does nothing.
            string userBookmarkIDGroup = Request.Form.GetString("userBookmarkCheckBoxGroup", string.Empty);
            if (!string.IsNullOrEmpty(userBookmarkIDGroup))
            {
                string[] userBookmarkIDString = userBookmarkIDGroup.Split(',');
                if (userBookmarkIDString != null && userBookmarkIDString.Length > 0)
                {
                    foreach (string str in userBookmarkIDString)
                    {
                        // A non-numeric piece throws FormatException, and deletions already done
                        // in this loop stay done.
                        int userBookmarkID = Convert.ToInt32(str);
                        // Each positive ID is deleted under the domain user's ID. IDs of 0 or
                        // below are skipped.
                        if (userBookmarkID > 0)
                            Bookmarks.DeleteUserBookmark(currentUser.UserID, userBookmarkID);
                    }
                }
            }

            // Redirects without a page index, so the list reopens at page 1.
            return RedirectToAction("Control_ManageBookmarks", new { userDomainName = userDomainName });
        }
        #endregion

        #region 对网摘投票

        /// <summary>
        /// 当前用户对网摘投票
        /// </summary>
        /// <param name="bookmarkID"></param>
        /// <param name="userDomainName"></param>
        /// <returns></returns>
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = false)]
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Vote(int bookmarkID, string userDomainName)
        {
            // Anonymous visitors are sent to the login page. Response.Redirect with true ends the
            // response there.
            if (this.CurrentUser.IsAnonymous)
            {
                this.Response.Redirect(SiteUrls.Instance().Login(true), true);
            }
            else
            {
                // The vote is recorded for the logged-in user with IsBacker = true. userDomainName
                // is not used.
                BookmarkVote bookmarkVote = new BookmarkVote();
                bookmarkVote.UserID = this.CurrentUser.UserID;
                bookmarkVote.Author = this.CurrentUser.DisplayName;
                bookmarkVote.BookmarkID = bookmarkID;
                bookmarkVote.IsBacker = true;
                Bookmarks.Vote(bookmarkVote);
            }
            // No view is rendered, so the call can be made from script.
            return new EmptyResult();
        }
        #endregion

        #region 网摘分类
        /// <summary>
        /// 当前用户左侧列出用户自定义的网摘分类，以便用户选择查看分类网摘或添加/管理分类
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <returns></returns>
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = false)]
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ListUserCategories(string userDomainName)
        {
            // The sidebar category list for the space's owner. isManage is set only for the owner
            // or a content administrator.
            User currentUser = this.GetCurrentDomainUser(userDomainName);
            
            List<UserCategory> Categories = UserBookmarkCategoryManager.Instance().GetUserCategories(currentUser.UserID);
            if (IsUserDomainOwner(userDomainName) || this.CurrentUser.IsContentAdministrator)
            {
                ViewData["isManage"] = true;
            }
            // Removes a selection left by Control_UserCategoryDropDownList, so it does not carry
            // into later requests that read TempData.
            if (TempData["selectedCategoryID"] != null)
            {
                TempData.Remove("selectedCategoryID");
            }
            return PartialView("Controls/Bookmarks/ListUserCategories.ascx", Categories);
        }
        #endregion

        #region 管理用户网摘分类
        /// <summary>
        /// 管理用户网摘分类
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = true)]
        public ActionResult ManageUserCategories(string userDomainName)
        {
            // Only sets the title with the owner's name. The data is loaded by
            // Control_ManageUserCategories.
            SetPageTitle(userDomainName, string.Format("{0}的网摘",  GetCurrentDomainUser(userDomainName).DisplayName));
            return View("Pages/Bookmarks/ManageUserCategories.aspx");
        }

        /// <summary>
        /// 在控件中列出管理员分类的数据列表
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = true)]
        public ActionResult Control_ManageUserCategories(string userDomainName)
        {
            // An unknown domain name throws ArgumentException before the categories are read.
            User currentUser = this.GetCurrentDomainUser(userDomainName);
            if (currentUser == null)
            {
                throw new ArgumentException("用户不存在");

            }
            List<UserCategory> results = new List<UserCategory>();
            // The list created on the line above is replaced by the manager's result.
            results = UserBookmarkCategoryManager.Instance().GetUserCategories(currentUser.UserID);

            // Clears a leftover drop-down selection, as Control_ListUserCategories does.
            if (TempData["selectedCategoryID"] != null)
            {
                TempData.Remove("selectedCategoryID");
            }
            return PartialView("Controls/Bookmarks/ManageUserCategories.ascx", results);
        }

        #region 增加和编辑用户网摘分类
        /// <summary>
        /// 编辑用户网摘分类
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = true)]
        public ActionResult Control_EditUserCategory(string userDomainName, int? categoryID)
        {
            // A blank category gives the add form. A positive categoryID loads one for editing.
            UserCategory userCategory = new UserCategory();
            if (categoryID != null && categoryID.Value > 0)
            {
                // The lookup takes the category ID alone, so the owner check below is what keeps
                // another user's category out.
                userCategory = UserBookmarkCategoryManager.Instance().GetUserCategory(categoryID.Value);
                if (userCategory == null)
                {
                    throw new PRIBENIXException(ExceptionType.ApplicationProductNotExist);
                }
                this.ValidateItemOwner(userCategory.UserID);
            }

            // The view receives the loaded or blank category.
            return PartialView("Controls/Bookmarks/EditUserCatgory.ascx", userCategory);
        }

        /// <summary>
        /// 创建或更新网站网摘分类
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <param name="categoryID"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Post)]
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = true)]
        public ActionResult CreateUpdateUserCategory(string userDomainName, int? categoryID)
        {
            // Saves a category from the form. A positive categoryID updates, otherwise a new one
            // is created for the domain user.
            User currentUser = this.GetCurrentDomainUser(userDomainName);
            if (currentUser == null)
            {
                throw new ArgumentException("用户不存在");
            }
            UserCategory userCategory = null;
            if (categoryID != null && categoryID.Value > 0)
            {
                userCategory = UserBookmarkCategoryManager.Instance().GetUserCategory(categoryID.Value);
                if (userCategory == null)
                {
                    throw new PRIBENIXException(ExceptionType.BookmarkItemNotExist);
                }
                // Ownership is checked before any form value is applied.
                this.ValidateItemOwner(userCategory.UserID);
            }
            else
            {
                userCategory = new UserCategory();
                userCategory.UserID = currentUser.UserID;
            }

            // The name is trimmed and then limited through HtmlUtils.TrimHtml with 20. The
            // description is limited the same way with 100.
            userCategory.CategoryName = Request.Form.GetString("userCategoryName", string.Empty).Trim();
            userCategory.CategoryName = HtmlUtils.TrimHtml(userCategory.CategoryName, 20);
            userCategory.Description = Request.Form.GetString("userCategoryDescription", string.Empty).Trim();
            userCategory.Description = HtmlUtils.TrimHtml(userCategory.Description, 100);
            // A missing display order field gives 0.
            userCategory.DisplayOrder = Request.Form.GetInt("userCategoryOrder", 0);
            string categoryName = userCategory.CategoryName;
            if (categoryID != null && categoryID.Value > 0)
            {
                // Update and create both set the same success status.
                UserBookmarkCategoryManager.Instance().UpdateUserCategory(userCategory);
                TempData["StatusMessageType"] = StatusMessageType.OperateSucceed;
            }
            else
            {
                UserBookmarkCategoryManager.Instance().CreateUserCategory(userCategory);
                TempData["StatusMessageType"] = StatusMessageType.OperateSucceed;
            }
            // Redirects to the edit form with the category's CategoryID. For a new category it is
            // read after CreateUserCategory.
            return RedirectToAction("Control_EditUserCategory", new { userDomainName = userDomainName, categoryID = userCategory.CategoryID });
        }
        #endregion

        #region 删除用户分类
        /// <summary>
        /// 删除网站分类表单提交操作
        /// </summary>
        /// <param name="categoryID"></param>
        /// <param name="userDomainName"></param>
        /// <returns></returns>
        [AcceptVerbs(HttpVerbs.Get)]
        [UserDomainAuthorizeAttribute(RequireOwnerOrAdministrator = true)]
        public ActionResult DeleteUserCategory(string userDomainName, int categoryID)
        {
            // Deletes one category after checking that the domain user exists, that the category
            // exists and that the acting user owns it.
            User currentUser = this.GetCurrentDomainUser(userDomainName);
            if (currentUser == null)
            {
                throw new ArgumentException("用户不存在");
            }

            UserCategory userCategory = UserBookmarkCategoryManager.Instance().GetUserCategory(categoryID);
            if (userCategory == null)
            {
                throw new PRIBENIXException(ExceptionType.BookmarkItemNotExist);
            }
            this.ValidateItemOwner(userCategory.UserID);

            // The delete is keyed by both the category ID and the domain user's ID.
            UserBookmarkCategoryManager.Instance().DeleteUserCategory(categoryID, currentUser.UserID);
            // Returns to the management list, which re-reads the categories.
            return RedirectToAction("Control_ManageUserCategories", new { userDomainName = userDomainName });
        }
        #endregion
        #endregion

        /// <summary>
        /// 搜索网站标签
        /// </summary>
        public ActionResult GetSiteTagsJosn()
        {
            // Returns tag names for type-ahead as JSON. The "tag" value is read from
            // Request.Params, which covers the query string and form data.
            string tagName = Request.Params.GetString("tag", string.Empty);
            int top = 20;//限定取20条值
            // AllowGet is needed because MVC's JsonResult refuses GET requests without it.
            JsonResult result = new JsonResult() { JsonRequestBehavior = JsonRequestBehavior.AllowGet };
            // With an empty tag, Data stays null and no tag array is sent.
            if (!string.IsNullOrEmpty(tagName))
            {
                SiteTagQuery query = new SiteTagQuery();
                // Matching site tags are ranked by reference count, most used first, and capped at
                // 20 without paging.
                query.SortBy = SiteTagsSortBy.ReferenceCount;
                query.SortOrder = SortOrder.Descending;
                query.TagNameFilter = tagName.Trim();
                query.EnablePaging = false;
                query.PageSize = top;
                PagingDataSet<SiteTag> siteTags = UserBookmarkTagManager.Instance().GetSiteTags(query);
                // The array has one slot per record, in ranking order. For example, 3 matches give
                // 3 names.
                string[] tags = new string[siteTags.Records.Count];
                for (int i = 0; i < tags.Length; i++)
                {
                    tags[i] = siteTags.Records[i].TagName;
                }
                // Data is a plain string array.
                result.Data = tags;
            }
            return result;
        }

        #region 推荐到版块

        /// <summary>
        /// 推荐网摘到我的版块
        /// </summary>
        /// <param name="userDomainName"></param>
        /// <param name="bookmarkID"></param>
        /// <returns></returns>
        public ActionResult Control_RecommendToMyClub(string userDomainName, int bookmarkID)
        {
            //1.列出用户可推荐到的已开启网摘功能的版块
            ClubQuery ClubQuery = new ClubQuery();
            // Lists the clubs where the logged-in user is the actor, as candidates for the
            // recommendation.
            ClubQuery.ActorUserID = this.CurrentUser.UserID;
            PagingDataSet<DalroNia.Club.Club> myClubs = Clubs.GetClubs(ClubQuery);
            //2.检查用户在这些版块中是否推荐过，是则显示灰色图标
            Bookmark bookmark = Bookmarks.GetBookmark(bookmarkID, false);
            // A missing bookmark throws instead of rendering the form.
            if (bookmark != null)
            {
                ClubApplicationCommendQuery queryCommend = new ClubApplicationCommendQuery();
                // Only approved recommendations by this user count as already made.
                queryCommend.AuditingStatus = AuditingStatuses.News;//审核通过的
                queryCommend.ThreadID = bookmarkID;
                queryCommend.CommenderUserID = this.CurrentUser.UserID;
                PagingDataSet<ClubApplicationCommend> commends = BookmarkClubCommendManager.Instance().GetCommendedThreads(queryCommend, true);
                List<int> commendClubIDs = new List<int>();
                // Collects the club IDs of existing recommendations. Null records are skipped.
                foreach (ClubApplicationCommend commend in commends.Records)
                {
                    if (commend != null)
                    {
                        commendClubIDs.Add(commend.ClubID);
                    }
                }
                // The view can compare these IDs against myClubs.
                ViewData["commendClubIDs"] = commendClubIDs;
            }
            else
            {
                throw new PRIBENIXException(ExceptionType.ApplicationProductNotExist);
            }

            // The bookmark ID is passed on for the form's post to RecommendBookmarkToMyClub.
            ViewData["bookmarkID"] = bookmarkID;
            return PartialView("Controls/Bookmarks/RecommendToMyClub.ascx", myClubs);
        }

        /// <summary>
        /// 发布网摘到各个指定的版块
        /// </summary>
        public ActionResult RecommendBookmarkToMyClub(string userDomainName, int bookmarkID)
        {
            //删除以前可能推荐过的记录，再推荐
            BookmarkClubCommendManager.Instance().DeleteCommendItemsByItemID(bookmarkID, this.CurrentUser.UserID);
            // The bookmark is checked after the user's earlier recommendations were removed. When
            // it is missing, the exception ends the action after that removal.
            Bookmark bookmark = Bookmarks.GetBookmark(bookmarkID, false);
            if (bookmark == null)
            {
                throw new PRIBENIXException(ExceptionType.ApplicationProductNotExist);
            }

            // The ticked clubs replace the earlier recommendations. For example, ticking clubs 2
            // and 5 leaves exactly those two, and ticking none leaves none.
            string paramClubIDs = Request.Form.GetString("clubCommendCheckBox", string.Empty);
            if (!String.IsNullOrEmpty(paramClubIDs))
            {
                List<int> commendClubIDs = new List<int>();
                // The same comma-separated format as in CreateUpdateBookmark. An empty or
                // non-numeric piece makes Convert.ToInt32 throw.
                string[] splissTemp = paramClubIDs.Split(',');//由Javascript封装成数组

                if (splissTemp.Length > 0)
                {
                    foreach (string tempClubID in splissTemp)
                    {
                        commendClubIDs.Add(System.Convert.ToInt32(tempClubID));
                    }
                }

                if (commendClubIDs.Count > 0)
                {
                    foreach (int clubID in commendClubIDs)
                    {
                        ClubApplicationCommend clubApplicationCommend = new ClubApplicationCommend();
                        clubApplicationCommend.ThreadID = bookmarkID;
                        // Author fields come from the base bookmark, and the commender is the
                        // logged-in user.
                        clubApplicationCommend.AuthorUserID = bookmark.UserID;
                        clubApplicationCommend.ClubID = clubID;
                        clubApplicationCommend.Author = bookmark.Author;
                        clubApplicationCommend.Commender = this.CurrentUser.DisplayName;
                        clubApplicationCommend.CommenderUserID = this.CurrentUser.UserID;
                        clubApplicationCommend.Subject = bookmark.Title;
                        // These records also carry the bookmark's URL and body as extended
                        // attributes, which CreateUpdateBookmark does not set on its records.
                        clubApplicationCommend.SetExtendedAttribute("BookmarkUrl", bookmark.BookmarkUrl);
                        clubApplicationCommend.SetExtendedAttribute("Body", bookmark.Body);
                        BookmarkClubCommendManager.Instance().OperateThreadToClub(clubApplicationCommend, DataProviderAction.Create);
                        // Success is reported only when at least one club was processed.
                        TempData["StatusMessageType"] = StatusMessageType.OperateSucceed;
                    }
                }
            }

            // Returns to the recommendation form, which re-reads the current recommendations for
            // this user.
            return RedirectToAction("Control_RecommendToMyClub", new { userDomainName = userDomainName, bookmarkID = bookmarkID });

        }
        #endregion
    }
}
