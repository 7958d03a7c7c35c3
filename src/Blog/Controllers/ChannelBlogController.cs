/*
 * Serves the blog channel's pages and embeddable blocks. Full pages set a browser title and
 * breadcrumb trail, fetch categories, threads or blog sections from static data services, and
 * render a view inside the blog master page. The Control_ actions return partial views, and many
 * of them are output-cached. Nullable route and query values are replaced by per-action default
 * sorts, page sizes or counts before the data layer is called. Actions scoped to a category look
 * it up first and redirect to an error-404 URL when it is missing. The attachment actions refuse
 * anonymous users, and deletion also requires the uploader or a content administrator.
 */
namespace DalroNia.Blog.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Web.Mvc;
    using System.Web.Routing;
    using DalroNia.Application;
    using DalroNia.Common;
    using DalroNia.Common.Controllers;
    using DalroNia.Configuration;
    using DalroNia.Utils;
    using DalroNia.Web;

    /// <summary>
    /// Declared at class level, so this filter applies to every action of the controller, including
    /// the partial and plain-content responses.
    /// </summary>
    [HttpCompress]
    public class ChannelBlogController : ChannelControllerBase
    {
        /// <summary>
        /// Resolved per controller instance and passed to GetResourceString so resource keys are
        /// looked up under the blog application; several actions call
        /// ApplicationIDs.Instance().Blog() directly instead and use the same ID source.
        /// </summary>
        private int BlogApplicationID = ApplicationIDs.Instance().Blog();

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Home()
        {
            // The page title is the bare blog title, unlike the other pages, which build a
            // separator-joined title through Header.AddTitle.
            this.SetPageTitle(base.GetResourceString("Title_Blog", this.BlogApplicationID));
            // The root categories become the view model, so the home view renders only the top
            // level of the category tree.
            List<SiteCategory> listOfRootCategories = SiteCategories.Instance(ApplicationIDs.Instance().Blog()).GetRoots(false);
            // An empty URL gives the current page's crumb no link.
            BreadCrumb.AddBreadCrumbItem(base.GetResourceString("Title_Blog", this.BlogApplicationID), string.Empty);
            return this.View("Pages/Blogs/Home.aspx", "Masters/Blog.master", listOfRootCategories);
        }

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ListBlogThreadsByTag(string tagName, int? pageIndex)
        {
            // Strips raw angle brackets and turns URL-encoded ones into HTML entities before the
            // tag reaches the title, breadcrumb and view; for example "a<b%3Cc" becomes "a
            // b&lt;c".
            if (!string.IsNullOrEmpty(tagName))
                tagName = tagName.Replace('<', ' ').Replace('>', ' ').Replace("%3C", "&lt;").Replace("%3E", "&gt;");

            // Format slots place the tag title first, then the blog title, then the site name,
            // joined by the separator; with " - " as separator the title reads "Tag title - Blog -
            // Site".
            Header.AddTitle(string.Format("{1}{0}{2}{0}{3}", Globals.BrowserTitleSeparator,
                string.Format(base.GetResourceString("Title_Pattern_TagArticle", this.BlogApplicationID), tagName), 
                base.GetResourceString("Title_Blog", this.BlogApplicationID), Globals.SiteName));

            BreadCrumb.AddBreadCrumbItem(string.Format(base.GetResourceString("Title_Pattern_TagArticle", this.BlogApplicationID), tagName), string.Empty);

            // The view gets the cleaned tag through ViewData and no model.
            base.ViewData["tagName"] = tagName;
            return View("Pages/Blogs/ListBlogThreadsByTag.aspx", "Masters/Blog.master");
        }

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ListBlogRanks(BlogSectionSortBy? sortBy, int? pageIndex)
        {
            Header.AddTitle(string.Format("{1}{0}{2}{0}{3}", Globals.BrowserTitleSeparator,
                base.GetResourceString("Title_BlogTop", this.BlogApplicationID), 
                base.GetResourceString("Title_Blog", this.BlogApplicationID), Globals.SiteName));
            BreadCrumb.AddBreadCrumbItem(base.GetResourceString("Title_BlogTop", this.BlogApplicationID), string.Empty);

            // Twenty sections per page, sorted by thread count and starting at page 1 when the
            // query leaves sort or page unset.
            PagingDataSet<BlogSection> result = BlogSections.GetPagingSectionsSortBy(sortBy ?? BlogSectionSortBy.ThreadCount, 20, pageIndex ?? 1);

            // The raw nullable sort is stored, so the view sees null when no sort was requested
            // even though the query used ThreadCount.
            base.ViewData["sortBy"] = sortBy;

            return View("Pages/Blogs/BlogRanks.aspx", "Masters/Blog.master", result);
        }

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult BlogThreadRanks(BlogThreadSortBy? rankBy, int categoryID, string tagName, int? pageIndex)
        {
            if (!string.IsNullOrEmpty(tagName))
                tagName = tagName.Replace('<', ' ').Replace('>', ' ').Replace("%3C", "&lt;").Replace("%3E", "&gt;");

            Header.AddTitle(string.Format("{1}{0}{2}{0}{3}", Globals.BrowserTitleSeparator,
                base.GetResourceString("Title_ArticleTop", this.BlogApplicationID), 
                base.GetResourceString("Title_Blog", this.BlogApplicationID), Globals.SiteName));

            // Breadcrumb precedence: a positive category ID shows the full category path,
            // otherwise a non-empty tag is shown, otherwise the generic ranking title.
            if (categoryID > 0)
            {
                this.ShowCategoryBreadCrumb(categoryID);
            }
            else if (!string.IsNullOrEmpty(tagName))
            {
                BreadCrumb.AddBreadCrumbItem(tagName, string.Empty);
            }
            else
            {
                BreadCrumb.AddBreadCrumbItem(base.GetResourceString("Title_ArticleTop", this.BlogApplicationID), string.Empty);
            }

            // Unlike ListBlogRanks, the defaulted value is stored here, so the view never receives
            // a null sort.
            base.ViewData["sortBy"] = rankBy ?? BlogThreadSortBy.OnlyReply;

            return View("Pages/Blogs/BlogThreadRanks.aspx", "Masters/Blog.master");
        }

        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult ListBlogThreadsByCategory(int categoryID)
        {
            // Looked up before anything is rendered, so an unknown ID redirects without setting a
            // title or breadcrumb.
            SiteCategory currentSiteCategory = SiteCategories.Instance(ApplicationIDs.Instance().Blog()).Get(categoryID, false);
            if (currentSiteCategory == null)
            {
                // The 404 message embeds the requested ID through the resource pattern, for
                // example category 42 fills "{0}" with 42.
                return base.Redirect(SiteUrls.Instance().Error404(string.Format(base.GetResourceString("Message_Pattern_CategoryNoFind", this.BlogApplicationID), categoryID)));
            }

            Header.AddTitle(string.Format("{1}{0}{2}{0}{3}", Globals.BrowserTitleSeparator,
                currentSiteCategory.GetMultilingualCategoryName(this.CurrentUserLanguage), 
                base.GetResourceString("Title_Blog", this.BlogApplicationID), Globals.SiteName));

            // This crumb links back to this same action for the category, built from the route
            // values.
            BreadCrumb.AddBreadCrumbItem(currentSiteCategory.GetMultilingualCategoryName(this.CurrentUserLanguage), 
                PRIBENIXUrlHelper.Action("ListBlogThreadsByCategory", "ChannelBlog", new RouteValueDictionary() { { "categoryID", currentSiteCategory.CategoryID } }));

            List<SiteCategory> childSiteCategories = new List<SiteCategory>();
            childSiteCategories = SiteCategories.Instance(ApplicationIDs.Instance().Blog()).GetAllChilds(categoryID, false);

            BlogThread topBlogThreadInCategory = null;
            // Asks for a single top thread by reply ordering; a null or empty result leaves the
            // featured thread null, and the view must allow for that.
            IList<BlogThread> topBlogThreads = BlogThreads.GetTopThreadsSortBy(BlogThreadSortBy.OnlyReply, categoryID, 1);
            if (topBlogThreads != null && topBlogThreads.Count > 0)
                topBlogThreadInCategory = topBlogThreads[0];

            // The category, its descendants and the featured thread reach the view only through
            // ViewData; no model is passed.
            base.ViewData["currentSiteCategory"] = currentSiteCategory;
            base.ViewData["childSiteCategories"] = childSiteCategories;
            base.ViewData["topBlogThreadInCategory"] = topBlogThreadInCategory;

            return View("Pages/Blogs/ListBlogThreadsByCategory.aspx", "Masters/Blog.master");
        }

        /// <summary>
        /// Walks from the given category up through ParentID until Get returns null, pushing each
        /// category, then pops so the crumbs read root first. For category 7 whose parent is 3,
        /// with 3 having no parent, it pushes 7 then 3 and emits Blog, 3, 7. The walk ends only
        /// when the parent chain reaches an ID with no category.
        /// </summary>
        private void ShowCategoryBreadCrumb(int siteCategoryID)
        {
            // The linked blog-home crumb is added before the category path so it always comes
            // first.
            BreadCrumb.AddBreadCrumbItem(base.GetResourceString("Title_Blog", this.BlogApplicationID), SiteUrls.Instance().ChannelBlogHome());
            Stack<SiteCategory> breadCrumbStack = new Stack<SiteCategory>();
            for (SiteCategory item = SiteCategories.Instance(ApplicationIDs.Instance().Blog()).Get(siteCategoryID, false);
                item != null;
                item = SiteCategories.Instance(ApplicationIDs.Instance().Blog()).Get(item.ParentID, false))
            {
                breadCrumbStack.Push(item);
            }

            while (breadCrumbStack.Count > 0)
            {
                SiteCategory subCate = breadCrumbStack.Pop();
                BreadCrumb.AddBreadCrumbItem(subCate.GetMultilingualCategoryName(this.CurrentUserLanguage), 
                    PRIBENIXUrlHelper.Action("ListBlogThreadsByCategory", "ChannelBlog", new RouteValueDictionary() { { "categoryID", subCate.CategoryID } }));
            }
        }

        #region 模块
        #region Control_ListBlogThreadsInTab
        /// <summary>
        /// Output-cached partial. ViewData records 0 for a missing category, but the raw nullable
        /// ID goes to the data layer, and the sort defaults to post time.
        /// </summary>
        [ActionOutputCache(ActionOutputCacheAttribute.CachingExpirationType.Static)]
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ListBlogThreadsInTab(BlogThreadSortBy? sortBy, int? siteCategoryID, int pageSize)
        {
            base.ViewData["blogThreadSortBy"] = sortBy;
            base.ViewData["categoryID"] = siteCategoryID.HasValue ? siteCategoryID.Value : 0;
            IList<BlogThread> result = BlogThreads.GetTopThreadsSortBy(sortBy ?? BlogThreadSortBy.PostTime, siteCategoryID, pageSize);
            return this.PartialView("Controls/Blogs/ListBlogThreadsInTab.ascx", result);
        }
        #endregion

        #region Control_ListBlogThreadsBlock
        /// <summary>
        /// Same data and defaults as Control_ListBlogThreadsInTab; only the partial view differs.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        [ActionOutputCache(ActionOutputCacheAttribute.CachingExpirationType.Static)]
        public ActionResult Control_ListBlogThreadsBlock(BlogThreadSortBy? sortBy, int? siteCategoryID, int pageSize)
        {
            base.ViewData["blogThreadSortBy"] = sortBy;
            base.ViewData["categoryID"] = siteCategoryID.HasValue ? siteCategoryID.Value : 0;
            IList<BlogThread> result = BlogThreads.GetTopThreadsSortBy(sortBy ?? BlogThreadSortBy.PostTime, siteCategoryID, pageSize);
            return this.PartialView("Controls/Blogs/ListBlogThreadsBlock.ascx", result);
        }
        #endregion

        #region Control_ListBlogBlock
        /// <summary>
        /// The category is effectively required: with no categoryID the lookup is skipped, the
        /// category stays null and the action redirects to the 404 page. viewName picks the partial
        /// file under Controls/Blogs, and an empty titleName falls back to the category's localized
        /// name.
        /// </summary>
        [ActionOutputCache(ActionOutputCacheAttribute.CachingExpirationType.Static)]
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ListBlogBlock(BlogThreadSortBy? sortBy, string viewName, string titleName, int? categoryID, int topNumber)
        {
            SiteCategory currentSiteCategory = null;
            if (categoryID.HasValue)
                currentSiteCategory = SiteCategories.Instance(ApplicationIDs.Instance().Blog()).Get(categoryID.Value, false);
            if (currentSiteCategory == null)
            {
                return base.Redirect(SiteUrls.Instance().Error404(string.Format(base.GetResourceString("Message_Pattern_BlogCategoryNoFind", this.BlogApplicationID), categoryID)));
            }

            base.ViewData["siteCategory"] = currentSiteCategory;
            base.ViewData["titleName"] = string.IsNullOrEmpty(titleName) ? currentSiteCategory.GetMultilingualCategoryName(this.CurrentUserLanguage) : titleName;

            // topNumber caps the thread count and the sort defaults to post time.
            IList<BlogThread> result = BlogThreads.GetTopThreadsSortBy(sortBy ?? BlogThreadSortBy.PostTime, categoryID, topNumber);

            return this.PartialView("Controls/Blogs/" + viewName + ".ascx", result);
        }
        #endregion

        #region Control_SummaryBlogThreads
        /// <summary>
        /// Builds one page of threads either by site tag or by sort and category, with the page
        /// size from the blog section configuration.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_SummaryBlogThreads(BlogThreadSortBy? sortBy, int pageIndex, int? categoryID, string tagName)
        {
            // Decoding runs before the bracket replacement, so singly encoded brackets turn into
            // spaces and only double-encoded ones become entities; "%253C" decodes to "%3C" and
            // then becomes "&lt;".
            tagName = WebUtils.UrlDecode(tagName);
            if (!string.IsNullOrEmpty(tagName))
                tagName = tagName.Replace('<', ' ').Replace('>', ' ').Replace("%3C", "&lt;").Replace("%3E", "&gt;");

            // Only positive IDs are validated; null or zero skips the check and is passed on, so
            // the listing is not limited to an existing category.
            if (categoryID.HasValue && categoryID.Value > 0)
            {
                SiteCategory currentSiteCategory = SiteCategories.Instance(ApplicationIDs.Instance().Blog()).Get(categoryID.Value, false);
                if (currentSiteCategory == null)
                {
                    return base.Redirect(SiteUrls.Instance().Error404(string.Format(base.GetResourceString("Message_Pattern_CategoryNoFind", this.BlogApplicationID), categoryID)));
                }
            }

            PagingDataSet<BlogThread> result = null;
            // A tag takes precedence: when one is present, sortBy and categoryID do not affect the
            // query, though they are still passed to the view.
            if (!string.IsNullOrEmpty(tagName))
            {
                result = BlogThreads.GetPagingThreadsInSiteTag(tagName, BlogSectionConfiguration.Instance().ThreadsPerPage, pageIndex);
            }
            else
            {
                result = BlogThreads.GetPagingThreadsSortBy(sortBy ?? BlogThreadSortBy.PostTime, categoryID, BlogSectionConfiguration.Instance().ThreadsPerPage, pageIndex);
            }

            base.ViewData["currentSortBy"] = sortBy;
            base.ViewData["categoryID"] = categoryID;
            base.ViewData["tagName"] = tagName;

            return this.PartialView("Controls/Blogs/SummaryBlogThreads.ascx", result);
        }
        #endregion

        #region Control_ListBlogThreads
        /// <summary>
        /// Same decoding, validation and query choice as Control_SummaryBlogThreads; only the
        /// partial view differs.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_ListBlogThreads(BlogThreadSortBy? sortBy, int pageIndex, int? categoryID, string tagName)
        {
            tagName = WebUtils.UrlDecode(tagName);
            if (!string.IsNullOrEmpty(tagName))
                tagName = tagName.Replace('<', ' ').Replace('>', ' ').Replace("%3C", "&lt;").Replace("%3E", "&gt;");

            if (categoryID.HasValue && categoryID.Value > 0)
            {
                SiteCategory currentSiteCategory = SiteCategories.Instance(ApplicationIDs.Instance().Blog()).Get(categoryID.Value, false);
                if (currentSiteCategory == null)
                {
                    return base.Redirect(SiteUrls.Instance().Error404(string.Format(base.GetResourceString("Message_Pattern_CategoryNoFind", this.BlogApplicationID), categoryID)));
                }
            }

            PagingDataSet<BlogThread> result = null;
            if (!string.IsNullOrEmpty(tagName))
            {
                result = BlogThreads.GetPagingThreadsInSiteTag(tagName, BlogSectionConfiguration.Instance().ThreadsPerPage, pageIndex);
            }
            else
            {
                result = BlogThreads.GetPagingThreadsSortBy(sortBy ?? BlogThreadSortBy.PostTime, categoryID, BlogSectionConfiguration.Instance().ThreadsPerPage, pageIndex);
            }

            base.ViewData["currentSortBy"] = sortBy;
            base.ViewData["categoryID"] = categoryID;
            base.ViewData["tagName"] = tagName;

            return this.PartialView("Controls/Blogs/ListBlogThreads.ascx", result);
        }
        #endregion

        #region Control_ListStickyBlogThreads
        /// <summary>
        /// Cached partial combining the seven top threads by reply ordering in the category with a
        /// separate list of recommended threads.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        [ActionOutputCache(ActionOutputCacheAttribute.CachingExpirationType.Static)]
        public ActionResult Control_ListStickyBlogThreads(int? categoryID)
        {
            if (categoryID.HasValue && categoryID.Value > 0)
            {
                SiteCategory currentSiteCategory = SiteCategories.Instance(ApplicationIDs.Instance().Blog()).Get(categoryID.Value, false);
                if (currentSiteCategory == null)
                {
                    return base.Redirect(SiteUrls.Instance().Error404(string.Format(base.GetResourceString("Message_Pattern_CategoryNoFind", this.BlogApplicationID), categoryID)));
                }
            }

            IList<BlogThread> result = BlogThreads.GetTopThreadsSortBy(BlogThreadSortBy.OnlyReply, categoryID, 7);
            // Takes at most nine recommended items of recommendation type 111001 for the blog
            // application.
            IList<RecommendedItem> recommendedBlogThreadsItems = RecommendedItems.GetTopRecommendedItems(ApplicationIDs.Instance().Blog(), 111001, 9);
            IList<BlogThread> commendBlogThreads = new List<BlogThread>();
            // Null items and items whose thread cannot be loaded are skipped, so the list can hold
            // fewer than nine threads or none.
            foreach (RecommendedItem item in recommendedBlogThreadsItems)
            {
                if (item != null)
                {
                    BlogThread thread = BlogThreads.GetThread(item.ItemID, PrivacyStatuses.ReadyPublicNodeARP, false);
                    if (thread != null)
                        commendBlogThreads.Add(thread);
                }
            }
            base.ViewData["commendBlogThreads"] = commendBlogThreads;

            return this.PartialView("Controls/Blogs/ListStickyBlogThreads.ascx", result);
        }
        #endregion

        #region Control_ListStickyBlogThreadsBlock
        /// <summary>
        /// Not limited to GET. The threads are always queried, and isShow only tells the view
        /// whether the blog application is enabled.
        /// </summary>
        [ActionOutputCache(ActionOutputCacheAttribute.CachingExpirationType.Static)]
        public ActionResult Control_ListStickyBlogThreadsBlock(int displayCount)
        {
            IList<BlogThread> result = BlogThreads.GetTopThreadsSortBy(BlogThreadSortBy.OnlyReply, null, displayCount);
            bool isShow = false;
            if (Applications.IsEnabled(ApplicationIDs.Instance().Blog()))
                isShow = true;
            base.ViewData["isShow"] = isShow;
            return this.PartialView("Controls/Blogs/ListStickyBlogThreadsBlock.ascx", result);
        }
        #endregion

        #region Control_ListBlogsBlock
        /// <summary>
        /// The sort defaults to the most recently added sections, and pageSize is the number of
        /// sections returned.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        [ActionOutputCache(ActionOutputCacheAttribute.CachingExpirationType.Static)]
        public ActionResult Control_ListBlogsBlock(int pageSize, BlogSectionSortBy? sortBy)
        {
            IList<BlogSection> topBlogSections = BlogSections.GetTopSectionsSortBy(sortBy ?? BlogSectionSortBy.LastedAddTime, pageSize);
            base.ViewData["sortBy"] = sortBy;
            return this.PartialView("Controls/Blogs/ListBlogsBlock.ascx", topBlogSections);
        }
        #endregion

        #region BlogRanks
        /// <summary>
        /// Same query and defaults as ListBlogRanks, but it adds a linked blog-home crumb first and
        /// renders the same view.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult BlogRanks(BlogSectionSortBy? sortBlogsBy, int? pageIndex)
        {
            Header.AddTitle(string.Format("{1}{0}{2}{0}{3}", Globals.BrowserTitleSeparator,
                                                             base.GetResourceString("Title_BlogTop", this.BlogApplicationID), 
                                                             base.GetResourceString("Title_Blog", this.BlogApplicationID), 
                                                             Globals.SiteName));

            BreadCrumb.AddBreadCrumbItem(base.GetResourceString("Title_Blog", this.BlogApplicationID), SiteUrls.Instance().ChannelBlogHome());
            BreadCrumb.AddBreadCrumbItem(base.GetResourceString("Title_BlogTop", this.BlogApplicationID), string.Empty);

            base.ViewData["sortBy"] = sortBlogsBy;
            PagingDataSet<BlogSection> result = BlogSections.GetPagingSectionsSortBy(sortBlogsBy ?? BlogSectionSortBy.ThreadCount, 20, pageIndex ?? 1);
            return this.View("Pages/Blogs/BlogRanks.aspx", "Masters/Blog.master", result);
        }
        #endregion

        #region Control_ListBlogsInTab
        [AcceptVerbs(HttpVerbs.Get)]
        [ActionOutputCache(ActionOutputCacheAttribute.CachingExpirationType.Static)]
        public ActionResult Control_ListBlogsInTab(BlogSectionSortBy? sortBy, int pageSize)
        {
            base.ViewData["sortBy"] = sortBy;
            IList<BlogSection> result = BlogSections.GetTopSectionsSortBy(sortBy ?? BlogSectionSortBy.LastedAddTime, pageSize);
            return this.PartialView("Controls/Blogs/ListBlogsInTab.ascx", result);
        }
        #endregion

        #region Control_SubMenus
        /// <summary>
        /// Builds the blog navigation menu as an HTML string of list items. Each root category
        /// links to its category listing; categories with children get the sf-with-ul class and a
        /// nested list from GetChildCategoriesTag. The finished markup is the model of the partial
        /// view.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_SubMenus()
        {
            List<SiteCategory> listOfRootCategories = SiteCategories.Instance(ApplicationIDs.Instance().Blog()).GetRoots(false);
            StringBuilder menu = new StringBuilder();
            foreach (SiteCategory item in listOfRootCategories)
            {
                menu.AppendFormat("<li class=\"pribenix-nav-item\"><a {0} href=\"{1}\"><span>{2}</span></a>",
                    item.ChildCount > 0 ? "class=\"sf-with-ul\"" : "",
                    Globals.GetFullUrlInMainSite(PRIBENIXUrlHelper.Action("ListBlogThreadsByCategory", "ChannelBlog", new RouteValueDictionary() { { "categoryID", item.CategoryID } })),
                    item.GetMultilingualCategoryName(this.CurrentUserLanguage));
                // The nested list is appended before "</li>" so the submenu sits inside its parent
                // item.
                if (item.ChildCount > 0)
                    menu.Append(this.GetChildCategoriesTag(item.CategoryID));
                menu.Append("</li>");
            }
            return this.PartialView("Controls/Blogs/SubMenus.ascx", menu.ToString());
        }

        /// <summary>
        /// Recursively renders a category's children as a nested list, descending once per level
        /// until a child has no children. It reloads the category by ID to read Childs, so the ID
        /// must resolve to a category. The callers pass only IDs of categories known to have
        /// children.
        /// </summary>
        private string GetChildCategoriesTag(int categoryID)
        {
            SiteCategory category = SiteCategories.Instance(ApplicationIDs.Instance().Blog()).Get(categoryID, false);
            StringBuilder menu = new StringBuilder();
            menu.Append("<ul class=\"pribenix-nav-submenu\" style=\"disply:none;visibility:hidden\">");
            // The ul wrapper is emitted even when ChildCount is zero, which yields an empty list.
            if (category.ChildCount > 0)
            {
                foreach (SiteCategory item in category.Childs)
                {
                    menu.AppendFormat("<li class=\"pribenix-nav-item\"><a {0} href=\"{1}\"><span>{2}</span></a>",
                        item.ChildCount > 0 ? "class=\"sf-with-ul\"" : "",
                        Globals.GetFullUrlInMainSite(PRIBENIXUrlHelper.Action("ListBlogThreadsByCategory", "ChannelBlog", new RouteValueDictionary() { { "categoryID", item.CategoryID } })),
                        item.GetMultilingualCategoryName(this.CurrentUserLanguage));
                    if (item.ChildCount > 0)
                        menu.Append(this.GetChildCategoriesTag(item.CategoryID));
                    menu.Append("</li>");
                }
            }
            menu.Append("</ul>");
            return menu.ToString();
        }
        #endregion

        #region BlogTagMap
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult BlogTagMap()
        {
            // The tag-map title is looked up without the blog application ID, while the breadcrumb
            // below uses it.
            Header.AddTitle(string.Format("{1}{0}{2}{0}{3}", Globals.BrowserTitleSeparator,
                                                             base.GetResourceString("Title_TagMap"), 
                                                             base.GetResourceString("Title_Blog", this.BlogApplicationID), 
                                                             Globals.SiteName));

            BreadCrumb.AddBreadCrumbItem(base.GetResourceString("Title_TagMap", this.BlogApplicationID), string.Empty);
            // Fetches up to 300 site tags ordered by the monthly statistic; the dictionary keyed
            // by string becomes the view model.
            Dictionary<string, KeyValuePair<int, SiteTag>> siteTags = BlogThreadTagManager.Instance().GetTopSiteTagsSortBy(SiteTagsSortBy.StatByMonth, 300);
            return this.View("Pages/Blogs/BlogTagMap.aspx", "Masters/Blog.master", siteTags);
        }
        #endregion

        #region Control_ListBlogSiteTags
        [ActionOutputCache(ActionOutputCacheAttribute.CachingExpirationType.Static)]
        public ActionResult Control_ListBlogSiteTags(int pageSize, SiteTagsSortBy? sortBy)
        {
            // pageSize caps the tag count, and the sort defaults to the monthly statistic.
            Dictionary<string, KeyValuePair<int, SiteTag>> result = BlogThreadTagManager.Instance().GetTopSiteTagsSortBy(sortBy ?? SiteTagsSortBy.StatByMonth, pageSize);
            return this.PartialView("Controls/Blogs/ListBlogSiteTags.ascx", result);
        }
        #endregion

        #region Rate
        /// <summary>
        /// Records a rating from the query string and answers with a plain message string. Missing
        /// or non-numeric itemID or value default to -1 and fail the positive check. For example,
        /// "?itemID=12&amp;value=4" from a signed-in user stores rating 4 on thread 12 and returns
        /// the thanks message, while "value=0" returns the parameter-incorrect message.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Rate()
        {
            int blogThreadID = base.Request.QueryString.GetInt("itemID", -1);
            int blogRatingValue = base.Request.QueryString.GetInt("value", -1);

            ContentResult result = new ContentResult();
            result.ContentType = "text/html";

            // Unauthenticated requests are answered with the login message before any parameter is
            // checked.
            if (!base.HttpContext.User.Identity.IsAuthenticated)
            {
                result.Content = base.GetResourceString("Message_PleaceLogin");
                return result;
            }

            // Even for an authenticated identity, the rating is stored only when the current user
            // is not anonymous.
            if (!base.CurrentUser.IsAnonymous && blogThreadID > 0 && blogRatingValue > 0)
            {
                BlogThreads.Rate(new Rating()
                {
                    UserID = base.CurrentUser.UserID,
                    Author = base.CurrentUser.DisplayName,
                    ItemID = blogThreadID,
                    Rate = blogRatingValue
                });
                result.Content = base.GetResourceString("Message_ThanksForRating");
                return result;
            }

            result.Content = base.GetResourceString("Message_ParameterIncorrect");
            return result;
        }

        public ActionResult Control_ListRatingUsers(int itemID, int? topNumber)
        {
            // Returns up to 30 ratings for the item unless topNumber sets the count.
            IList<Rating> result = BlogThreads.GetRatings(itemID, topNumber.HasValue ? topNumber.Value : 30);
            return this.PartialView("Controls/Common/ListRatingUsers.ascx", result);
        }
        #endregion

        #region Control_UploadBlogAttachment
        /// <summary>
        /// Builds the upload widget settings for the editor; anonymous users get an empty result.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Control_UploadBlogAttachment(int? threadID, bool? isImage, string queueCompleteCallback)
        {
            if (base.CurrentUser.IsAnonymous)
                return new EmptyResult();

            UploadAttachmentSettings settings = new UploadAttachmentSettings();
            BlogAttachmentSettings atSettings = (BlogAttachmentSettings)BlogAttachmentManager.Instance().Settings;
            string mimetypes = BlogAttachmentManager.Instance().Settings.Extensions;
            IList<string> imgExts = MimeTypeConfiguration.GetImageExtensions();
            StringBuilder fileLimits = new StringBuilder();
            // Keeps the configured extensions whose image status matches isImage. With "jpg,zip,",
            // isImage true gives "*.jpg;", false gives "*.zip;", and the empty entry from the
            // trailing comma is skipped. When isImage is null, no extension passes and FileTypes
            // stays empty, yet IsImage below still defaults to true.
            foreach (string item in mimetypes.Split(','))
            {
                if (!string.IsNullOrEmpty(item))
                {
                    // Extensions are lower-cased only for the lookup, and the original casing is
                    // written into the filter.
                    if (isImage.HasValue && isImage.Value == imgExts.Contains(item.ToLower()))
                        fileLimits.AppendFormat("*.{0};", item);
                }
            }
            // A missing thread ID becomes 0, which marks attachments not yet tied to a thread.
            settings.AssociateID = threadID ?? 0;
            settings.FileTypes = fileLimits.ToString();
            // The upload handler and the flash uploader URLs are resolved against the file-handler
            // site for the attachment storage provider.
            settings.UploadUrl = Globals.GetFullUrlInFileHandlerSite(BlogAttachmentManager.Instance().StorageProviderName, WebUtils.ResolveUrl("~/Services/Blog/UploadAttachments.ashx"));
            settings.FlashUrl = Globals.GetFullUrlInFileHandlerSite(BlogAttachmentManager.Instance().StorageProviderName, WebUtils.ResolveUrl("~/Utility/UploadFiles/swfupload.swf"));
            settings.FileQueryLimit = atSettings.MaxFileCountATime;
            settings.FileSizeLimit = atSettings.MaxAttachmentSize.ToString();
            settings.QueueCompleteCallback = queueCompleteCallback;
            settings.IsImage = isImage ?? true;
            base.ViewData["UploadAttachmentSettings"] = settings;
            // The settings go both into ViewData and in as the model, so the view can read them
            // either way.
            return View("Controls/UploadAttachmentInEditer.ascx", settings);
        }
        #endregion

        #region UserContentSelector_UpdateBlogAttachments
        /// <summary>
        /// Anonymous users get an empty result; otherwise the partial view renders with no model.
        /// </summary>
        public ActionResult UserContentSelector_UpdateBlogAttachments(int? threadID, bool isImage)
        {
            if (base.CurrentUser.IsAnonymous)
                return new EmptyResult();

            return base.PartialView("Controls/Blogs/UserContentSelector_UpdateBlogAttachments.ascx");
        }
        #endregion

        #region DeleteBlogAttachment
        /// <summary>
        /// Checks run in a fixed order: the attachment exists, the user is signed in, the owning
        /// thread exists when one is set, the uploader exists, and the current user is the uploader
        /// or a content administrator. Each failure stores an error message in TempData and
        /// redirects to the attachment list. The redirects pass the attachment's thread ID, or 0
        /// when the attachment was not found.
        /// </summary>
        public ActionResult DeleteBlogAttachment(int attachmentID, bool? isImage)
        {
            Attachment attach = BlogAttachmentManager.Instance().GetAttachment(attachmentID, true);
            if (attach == null)
            {
                TempData["StatusMessageData"] = new StatusMessageData(StatusMessageType.Error, "找不到附件");
                return RedirectToAction("UserContentSelector_ListBlogAttachments", new RouteValueDictionary() { { "threadID", 0 }, { "isImage", isImage } });
            }

            if (base.CurrentUser.IsAnonymous)
            {
                TempData["StatusMessageData"] = new StatusMessageData(StatusMessageType.Error, "请先登录");
                return RedirectToAction("UserContentSelector_ListBlogAttachments", new RouteValueDictionary() { { "threadID", attach.AssociateID }, { "isImage", isImage } });
            }

            // An AssociateID of 0 or less means no owning thread, so the thread check is skipped.
            if (attach.AssociateID > 0)
            {
                BlogThread thread = BlogThreads.GetThread(attach.AssociateID, null, true);
                if (thread == null)
                {
                    TempData["StatusMessageData"] = new StatusMessageData(StatusMessageType.Error, "找不到附件所属的文章");
                    return RedirectToAction("UserContentSelector_ListBlogAttachments", new RouteValueDictionary() { { "threadID", attach.AssociateID }, { "isImage", isImage } });
                }
            }

            User user = Users.GetUser(attach.UserID, false);
            if (user == null)
            {
                TempData["StatusMessageData"] = new StatusMessageData(StatusMessageType.Error, "找不到附件的上传者");
                return RedirectToAction("UserContentSelector_ListBlogAttachments", new RouteValueDictionary() { { "threadID", attach.AssociateID }, { "isImage", isImage } });
            }

            if (base.CurrentUser.UserID != attach.UserID && !base.CurrentUser.IsContentAdministrator)
            {
                TempData["StatusMessageData"] = new StatusMessageData(StatusMessageType.Error, "没有权限，只有上传者和网站管理员才能删除附件");
                return RedirectToAction("UserContentSelector_ListBlogAttachments", new RouteValueDictionary() { { "threadID", attach.AssociateID }, { "isImage", isImage } });
            }

            // Deletion happens only after every check passes, and the redirect carries a success
            // message.
            BlogAttachmentManager.Instance().DeleteAttachment(attachmentID);
            TempData["StatusMessageData"] = new StatusMessageData(StatusMessageType.Success, "删除成功");
            return RedirectToAction("UserContentSelector_ListBlogAttachments", new RouteValueDictionary() { { "threadID", attach.AssociateID }, { "isImage", isImage } });
        }
        #endregion

        #region UserContentSelector_ListBlogattachments
        /// <summary>
        /// Lists the attachments owned by the current user, or an empty list when there is no
        /// current user, so the view never receives null.
        /// </summary>
        public ActionResult UserContentSelector_ListBlogAttachments()
        {
            List<Attachment> attachments = null;
            User user = Globals.GetCurrentUser();
            if (user != null)
            {
                attachments = BlogAttachmentManager.Instance().GetAttachmentsByOwnerID(user.UserID);
            }
            else
            {
                attachments = new List<Attachment>();
            }

            return base.PartialView("Controls/UserContentSelector_ListBlogAttachments.ascx", attachments);
        }
        #endregion

        #region Search
        /// <summary>
        /// Reads the search criteria from the query string and fixes the page size at 10; a page
        /// index from the route overrides any page read from the query string. When the query is
        /// invalid, no search runs and the view receives a null result alongside the query.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Get)]
        public ActionResult Search(int? pageIndex)
        {
            this.SetPageTitle(base.GetResourceString("Title_BlogSearch", this.BlogApplicationID));
            BreadCrumb.AddBreadCrumbItem(base.GetResourceString("Title_BlogSearch", this.BlogApplicationID), string.Empty);

            BlogThreadFullTextQuery query = new BlogThreadFullTextQuery();
            query.ConvertFromQueryString(base.Request);
            query.PageSize = 10;
            if (pageIndex.HasValue)
                query.PageIndex = pageIndex.Value;

            SearchResultDataSet<BlogThread> result = null;
            if (query.IsValid())
            {
                result = LuceneSearch.BlogSearchManager.Instance().Search(query);
            }

            base.ViewData["Query"] = query;

            return View("Pages/Blogs/Search.aspx", "Masters/Blog.master", result);
        }

        /// <summary>
        /// Turns a posted search form into a redirect to the GET action, carrying the keyword,
        /// which defaults to empty, and a scope user ID only when it is positive.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public ActionResult Search()
        {
            RouteValueDictionary parameters = new RouteValueDictionary();
            parameters["Keyword"] = base.Request.Form.GetString("Keyword", string.Empty);
            int scopeUserID = base.Request.Form.GetInt("SearchScopeUserID", -1);
            if (scopeUserID > 0)
                parameters["SearchScopeUserID"] = scopeUserID.ToString();
            return RedirectToAction("Search", parameters);
        }
        #endregion
        #endregion

        [ActionOutputCache(ActionOutputCacheAttribute.CachingExpirationType.Static)]
        public ActionResult Control_RecommendBlogThreadBlock(int? commendTypeID, int? displayCount)
        {
            // Up to nine items unless displayCount sets the count. A null type goes to the item
            // query as null but to the type lookup as 0.
            IList<RecommendedItem> recommendedBlogThreadsItems = RecommendedItems.GetTopRecommendedItems(ApplicationIDs.Instance().Blog(), commendTypeID, displayCount ?? 9);
            base.ViewData["RecommendationType"] = RecommendationTypes.GetRecommendationType(commendTypeID ?? 0, false);
            return this.PartialView("Controls/Blogs/RecommendBlogThreadBlock.ascx", recommendedBlogThreadsItems);
        }
    }
}
