using System.Collections.Generic;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>Bookmark (网摘): the user's space ~/u/{name}/Bookmark, the channel ~/Bookmark, the back office.</summary>
    [Collection("Site")]
    public class BookmarkTests
    {
        private static bool categoriesMade;

        /// <summary>Bookmark's site categories and the site's recommendations are input made in the database (no screen makes them); made before any page caches them.</summary>
        public BookmarkTests(InstalledSite site)
        {
            if (categoriesMade)
                return;
            Scalar("insert into pribenix_SiteCategories (CategoryID, ParentID, ApplicationID, CategoryName) values (11401, 0, 114, '技术'), (11402, 11401, 114, '编程'), (11403, 0, 114, '生活')");
            NewUser("bm_rec").Post("Bookmark/CreateBookmarkByRightClick", Form("http://example.com/rec", "频道推荐", ""));
            Scalar("insert into pribenix_RecommendedItems (ApplicationID, CommendTypeID, ItemID, ItemName) select 114, 114001, BookmarkID, '编辑推荐的网摘' from pribenix_Bookmarks where BookmarkUrl = 'http://example.com/rec'");
            categoriesMade = true;
        }

        private static object Scalar(string sql)
        {
            return MessageCenterTests.Scalar(sql);
        }

        private static WebClient NewUser(string name)
        {
            var browser = new WebClient(InstalledSite.BaseUrl);
            browser.Register(name, "secret6");
            browser.SignIn("User/login.aspx", name, "secret6");
            return browser;
        }

        /// <summary>Asserts that the page shows the text; on failure shows the page's text (the exception message of an error page).</summary>
        private static void Shows(string text, string html)
        {
            Assert.True(html.Contains(text), System.Text.RegularExpressions.Regex.Replace(html.Contains("exceptionMessage") ? html.Substring(html.IndexOf("<h1>")) : html, "<[^>]*>|\\s+", " "));
        }

        private static Dictionary<string, string> Form(string url, string title, string tags)
        {
            return new Dictionary<string, string>
            {
                { "BookmarkUrl", url }, { "title", title }, { "body", "关于 " + title }, { "itemTag", tags },
                { "isPublic", "true" }, { "comment", "" }
            };
        }

        [Fact]
        public void Users_AddBookmarks_FromTheirSpaceAndTheChannel_AndCopyOne()
        {
            var alice = NewUser("bm_alice");
            var form = Form("http://example.com/a1", "示例一", "新闻,科技");
            form["bookmarkSiteCategoryDDL"] = "0";
            alice.Post("u/bm_alice/Bookmark/CreateUpdateBookmark", form);
            Shows("创建网摘成功", alice.Html);
            Assert.Equal(2L, System.Convert.ToInt64(Scalar("select count(*) from pribenix_UserBookmarksInUserTags I join pribenix_UserBookmarks UB on UB.UserBookmarkID = I.ItemID join pribenix_Users U on U.UserID = UB.UserID where U.UserName = 'bm_alice'")));

            alice.Post("u/bm_alice/Bookmark/CreateUpdateBookmark", Form("http://example.com/a1", "again", ""));
            Shows("您已经收藏该网摘", alice.Html);

            alice.Post("Bookmark/CreateBookmarkByRightClick", Form("http://example.com/a2", "示例二", "频道"));
            Shows("添加网摘成功", alice.Html);
            Shows("示例二", alice.Get("Bookmark?sortBy=CreateDate"));

            string bookmarkID = Scalar("select BookmarkID from pribenix_Bookmarks where BookmarkUrl = 'http://example.com/a2'").ToString();
            var bob = NewUser("bm_bob");
            bob.Get("Bookmark/Control_CopyToMyBookmark?bookmarkID=" + bookmarkID);
            bob.Post("Bookmark/CreateBookmark?isCopy=true", Form("http://example.com/a2", "示例二", "收藏"));
            Assert.Equal(2, (int)Scalar("select UserCount from pribenix_Bookmarks where BookmarkID = " + bookmarkID));
            Shows("bm_bob", bob.Get("Bookmark/B-" + bookmarkID));
        }
    

        [Fact]
        public void Owner_EditsAndDeletesBookmarks_ManagesTagsAndCategories_OthersSeeOnlyPublic()
        {
            var carol = NewUser("bm_carol");
            carol.Post("u/bm_carol/Bookmark/CreateUpdateUserCategory", new Dictionary<string, string> { { "userCategoryName", "读书" } });
            string categoryID = Scalar("select CategoryID from pribenix_UserBookmarkCategories where CategoryName = '读书'").ToString();
            carol.Post("u/bm_carol/Bookmark/CreateUpdateUserTag", new Dictionary<string, string> { { "tagName", "旧标签" } });
            string tagID = Scalar("select TagID from pribenix_BookmarkUserTags where TagName = '旧标签'").ToString();
            carol.Post("u/bm_carol/Bookmark/CreateUpdateUserTag?tagID=" + tagID, new Dictionary<string, string> { { "tagName", "新标签" } });
            Shows("新标签", carol.Get("u/bm_carol/Bookmark/ManageBookmarkUserTags"));

            var form = Form("http://example.com/c1", "公开的", "书");
            form["bookmarkUserCategoryDDL"] = categoryID;
            carol.Post("u/bm_carol/Bookmark/CreateUpdateBookmark", form);
            form = Form("http://example.com/c2", "私有的", "");
            form["isPublic"] = "false";
            carol.Post("u/bm_carol/Bookmark/CreateUpdateBookmark", form);
            carol.Post("u/bm_carol/Bookmark/CreateUpdateBookmark", Form("http://example.com/c3", "第三", ""));
            string first = Scalar("select UserBookmarkID from pribenix_UserBookmarks where Title = '公开的'").ToString();
            form = Form("", "改过的", "书");
            form["bookmarkUserCategoryDDL"] = categoryID;
            carol.Post("u/bm_carol/Bookmark/CreateUpdateBookmark?bookmarkID=" + first, form);
            Shows("改过的", carol.Get("u/bm_carol/Bookmark/ListUserBookmarksByCategory?categoryID=" + categoryID));
            Shows("私有的", carol.Get("u/bm_carol/Bookmark"));

            string others = NewUser("bm_dan").Get("u/bm_carol/Bookmark");
            Shows("改过的", others);
            Assert.DoesNotContain("私有的", others);

            carol.Get("u/bm_carol/Bookmark/DeleteBookmark?bookmarkID=" + first);
            carol.Post("u/bm_carol/Bookmark/DeleteBookmarks", new Dictionary<string, string> { { "userBookmarkCheckBoxGroup", Scalar("select group_concat(UserBookmarkID) from pribenix_UserBookmarks where Title in ('私有的', '第三')").ToString() } });
            Assert.Equal(0L, System.Convert.ToInt64(Scalar("select count(*) from pribenix_UserBookmarks UB join pribenix_Users U on U.UserID = UB.UserID where U.UserName = 'bm_carol'")));
            carol.Get("u/bm_carol/Bookmark/DeleteUserCategory?categoryID=" + categoryID);
            carol.Get("u/bm_carol/Bookmark/DeleteUserTag?tagID=" + tagID);
            Assert.Equal(0L, System.Convert.ToInt64(Scalar("select count(*) from pribenix_UserBookmarkCategories where CategoryName = '读书'")) + System.Convert.ToInt64(Scalar("select count(*) from pribenix_BookmarkUserTags where TagID = " + tagID)));
        }

        [Fact]
        public void Visitor_BrowsesTheChannel_AndOpeningABookmarkCountsTheView()
        {
            var erin = NewUser("bm_erin");
            var form = Form("http://example.com/e1", "频道浏览", "浏览标签");
            form["bookmarkSiteCategoryDDL"] = "11402";
            erin.Post("Bookmark/CreateBookmarkByRightClick", form);
            string id = Scalar("select BookmarkID from pribenix_Bookmarks where BookmarkUrl = 'http://example.com/e1'").ToString();

            var visitor = new WebClient(InstalledSite.BaseUrl);
            string home = visitor.Get("Bookmark");
            Shows("技术", home);
            Shows("编辑推荐的网摘", home);
            Shows("频道浏览", visitor.Get("Bookmark?sortBy=CreateDate"));
            Shows("浏览标签", visitor.Get("Bookmark/BookmarkTagMap"));
            Shows("频道浏览", visitor.Get("Bookmark/ListBookmarksByTag?tagName=" + System.Uri.EscapeDataString("浏览标签")));
            Shows("频道浏览", visitor.Get("Bookmark/ListBookmarksByCategory?categoryID=11402"));
            Shows("频道推荐", visitor.Get("Bookmark/ListCommendBookmarks"));
            string show = visitor.Get("Bookmark/B-" + id);
            Shows("bm_erin", show);
            Shows("评论", show);
            for (int i = 0; i < 30 && (int)Scalar("select HitTimes from pribenix_Bookmarks where BookmarkID = " + id) == 0; i++)
                System.Threading.Thread.Sleep(1000);
            Assert.Equal(1, (int)Scalar("select HitTimes from pribenix_Bookmarks where BookmarkID = " + id));
        }

        [Fact]
        public void RedirectHandler_CountsTheClick_AndRedirects()
        {
            NewUser("bm_fay").Post("Bookmark/CreateBookmarkByRightClick", Form("http://example.com/f1", "跳转", ""));
            string id = Scalar("select BookmarkID from pribenix_Bookmarks where BookmarkUrl = 'http://example.com/f1'").ToString();
            var client = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new System.Uri(InstalledSite.BaseUrl) };
            var response = client.GetAsync("services/Bookmark/BookmarkRedirect.ashx?BookmarkID=" + id + "&Url=" + System.Uri.EscapeDataString("http://example.com/f1")).Result;
            Assert.Equal("http://example.com/f1", response.Headers.Location.ToString());
            response = client.GetAsync("services/Bookmark/BookmarkRedirect.ashx?BookmarkID=" + id + "&Url=" + System.Uri.EscapeDataString("http://example.org/f2")).Result;
            Assert.DoesNotContain("example.org", response.Headers.Location.ToString());
            response = client.GetAsync("services/Bookmark/BookmarkRedirect.ashx?BookmarkID=" + id).Result;
            Assert.DoesNotContain("example.com", response.Headers.Location.ToString());
            for (int i = 0; i < 30 && (int)Scalar("select HitTimes from pribenix_Bookmarks where BookmarkID = " + id) == 0; i++)
                System.Threading.Thread.Sleep(1000);
            Assert.Equal(1, (int)Scalar("select HitTimes from pribenix_Bookmarks where BookmarkID = " + id));
        }

        [Fact]
        public void Users_VoteAndComment_AnonymousNeedsTheCaptcha_AuthorDeletes_AdminApproves()
        {
            var gus = NewUser("bm_gus");
            gus.Post("Bookmark/CreateBookmarkByRightClick", Form("http://example.com/g1", "评论我", ""));
            string id = Scalar("select BookmarkID from pribenix_Bookmarks where BookmarkUrl = 'http://example.com/g1'").ToString();
            var hal = NewUser("bm_hal");
            hal.Get("Bookmark/VoteForShow?bookmarkID=" + id);
            Assert.Equal(1, (int)Scalar("select BackerCount from pribenix_Bookmarks where BookmarkID = " + id));

            hal.Post("Bookmark/CreateBookmarkComment?bookmarkID=" + id + "&pageIndex=1", new Dictionary<string, string> { { "textComment", "写得好" } });
            Shows("你已经成功添加评论", hal.Html);
            Shows("写得好", hal.Get("Bookmark/B-" + id));
            Assert.Equal(1L, System.Convert.ToInt64(Scalar("select count(*) from pribenix_UserActivities where ActivityItemID = 114002 and LeadingActor = 'bm_hal'")));
            Assert.Equal(1L, System.Convert.ToInt64(Scalar("select count(*) from pribenix_PrivateMessageInbox I join pribenix_Users U on U.UserID = I.UserID where U.UserName = 'bm_gus'")));
            hal.Post("Bookmark/CreateBookmarkComment?bookmarkID=" + id + "&pageIndex=1", new Dictionary<string, string> { { "textComment", "" } });
            Assert.Equal(1, (int)Scalar("select CommentCount from pribenix_Bookmarks where BookmarkID = " + id));

            var visitor = new WebClient(InstalledSite.BaseUrl);
            visitor.Post("Bookmark/CreateBookmarkComment?bookmarkID=" + id + "&pageIndex=1", new Dictionary<string, string> { { "textComment", "匿名" }, { "verifyCode", "1234" } });
            Shows("验证码填写不正确", visitor.Html);
            visitor.Get("Services/VerifyCodeImage.ashx?codeLength=4&fontSize=12&enableChaos=false");
            Assert.Equal("image/png", visitor.ContentType);

            string commentID = Scalar("select CommentID from pribenix_BookmarkComments where Body = '写得好'").ToString();
            Scalar("update pribenix_BookmarkComments set AuditingStatus = 20 where CommentID = " + commentID);
            var admin = MessageCenterTests.Admin();
            admin.Get("Bookmark/UpdateCommentAuditingStatus?commentID=" + commentID + "&bookmarkID=" + id + "&pageIndex=1");
            Assert.Equal(40, (int)Scalar("select AuditingStatus from pribenix_BookmarkComments where CommentID = " + commentID));
            hal.Get("Bookmark/DeleteBookmarkComment?commentID=" + commentID + "&bookmarkID=" + id + "&pageIndex=1");
            Assert.Equal(0, (int)Scalar("select CommentCount from pribenix_Bookmarks where BookmarkID = " + id));
        }

        [Fact]
        public void FullTextSearch_InTheChannel_AndInOneUsersBookmarks()
        {
            // a word of this run only (the index folder outlives the test database); consonants, so no stemming
            var random = new System.Random();
            string word = "qz";
            for (int i = 0; i < 8; i++)
                word += "bcdfghjklmnpqrtvwz"[random.Next(18)];
            word += "x";
            var ivy = NewUser("bm_ivy");
            ivy.Post("u/bm_ivy/Bookmark/CreateUpdateBookmark", Form("http://example.com/i1", "全文检索入门 " + word, ""));
            NewUser("bm_jay").Post("u/bm_jay/Bookmark/CreateUpdateBookmark", Form("http://example.com/j1", word + " Guide", ""));
            var visitor = new WebClient(InstalledSite.BaseUrl);
            for (int i = 0; i < 40 && !(visitor.Get("Bookmark/Search?Keyword=" + word).Contains("Guide") && visitor.Html.Contains("入门")); i++)
                System.Threading.Thread.Sleep(1000);
            Shows("Guide", visitor.Html);
            Shows("入门", visitor.Get("Bookmark/Search?Keyword=" + System.Uri.EscapeDataString("检索")));
            for (int i = 0; i < 20 && !ivy.Post("u/bm_ivy/Bookmark/Search", new Dictionary<string, string> { { "Keyword", word } }).Contains("入门"); i++)
                System.Threading.Thread.Sleep(1000);
            Shows("入门", ivy.Html);
            Assert.DoesNotContain("Guide", ivy.Html);
        }

        [Fact]
        public void TagAutocomplete_AnswersJsonFromTheSiteTags()
        {
            NewUser("bm_kim").Post("u/bm_kim/Bookmark/CreateUpdateBookmark", Form("http://example.com/k1", "自动完成", "自动化,自行车"));
            string json = new WebClient(InstalledSite.BaseUrl).Get("u/bm_kim/Bookmark/GetSiteTagsJosn?tag=" + System.Uri.EscapeDataString("自"));
            Assert.StartsWith("[", json);
            Shows("\"自动化\"", json);
            Shows("\"自行车\"", json);
        }

        [Fact]
        public void BackOffice_AuditsEditsDeletesAndRecategorisesBookmarksAndComments()
        {
            var lee = NewUser("bm_lee");
            lee.Post("Bookmark/CreateBookmarkByRightClick", Form("http://example.com/l1", "后台一", ""));
            lee.Post("Bookmark/CreateBookmarkByRightClick", Form("http://example.com/l2", "后台二", ""));
            string one = Scalar("select BookmarkID from pribenix_Bookmarks where BookmarkUrl = 'http://example.com/l1'").ToString();
            string two = Scalar("select BookmarkID from pribenix_Bookmarks where BookmarkUrl = 'http://example.com/l2'").ToString();
            lee.Post("Bookmark/CreateBookmarkComment?bookmarkID=" + one + "&pageIndex=1", new Dictionary<string, string> { { "textComment", "后台评论" } });
            string comment = Scalar("select CommentID from pribenix_BookmarkComments where Body = '后台评论'").ToString();

            var admin = MessageCenterTests.Admin();
            const string Path = "Manage/ManageBookmark.aspx/";
            admin.Referer = Path + "ManageBookmarks";
            Shows("后台一", admin.Get(Path + "ManageBookmarks"));
            admin.Post(Path + "UpdateBookmarkAuditingStatuses?isPass=false", new Dictionary<string, string> { { "bookmarkCheckBoxGroup", one + "," + two } });
            Assert.Equal(2L, System.Convert.ToInt64(Scalar("select count(*) from pribenix_Bookmarks where AuditingStatus = 10 and BookmarkID in (" + one + "," + two + ")")));
            admin.Post(Path + "UpdateBookmark?bookmarkID=" + one, new Dictionary<string, string> { { "title", "后台改名" }, { "Thumbnail", "" }, { "Brief", "b" }, { "hitTimes", "5" }, { "weekHitTimes", "0" }, { "dayHitTimes", "0" } });
            Assert.Equal("后台改名", Scalar("select Title from pribenix_Bookmarks where BookmarkID = " + one));
            admin.Post(Path + "UpdateBookmarkSiteCategories?list=" + one + "&list=" + two, new Dictionary<string, string> { { "categoryDDL", "11403" } });
            Assert.Equal(2L, System.Convert.ToInt64(Scalar("select count(*) from pribenix_Bookmarks where SiteCategoryID = 11403")));
            Shows("生活", admin.Get(Path + "ManageCategories"));

            admin.Referer = Path + "ManageComments";
            Shows("后台评论", admin.Get(Path + "ManageComments?status=Approved"));
            admin.Post(Path + "UpdateCommentAuditingStatuses?isPass=false", new Dictionary<string, string> { { "commentCheckBoxGroup", comment } });
            Assert.Equal(10, (int)Scalar("select AuditingStatus from pribenix_BookmarkComments where CommentID = " + comment));
            admin.Post(Path + "DeleteComments", new Dictionary<string, string> { { "commentCheckBoxGroup", comment + ":" + one } });
            admin.Get(Path + "DeleteBookmark?bookmarkID=" + two);
            admin.Post(Path + "DeleteBookmarks", new Dictionary<string, string> { { "bookmarkCheckBoxGroup", one } });
            Assert.Equal(0L, System.Convert.ToInt64(Scalar("select count(*) from pribenix_Bookmarks where BookmarkID in (" + one + "," + two + ")")) + System.Convert.ToInt64(Scalar("select count(*) from pribenix_BookmarkComments where CommentID = " + comment)));

            // merging two site categories moves their bookmarks (UpdateBookmarkSiteCategoryForMerge on BeforeSiteCategoryMerge)
            var form = Form("http://example.com/l3", "合并", "");
            form["bookmarkSiteCategoryDDL"] = "11403";
            lee.Post("Bookmark/CreateBookmarkByRightClick", form);
            InProcessSite.Enter();
            DalroNia.Application.SiteCategories.Instance(114).Merge(11403, 11401);
            Assert.Equal(11401, (int)Scalar("select SiteCategoryID from pribenix_Bookmarks where BookmarkUrl = 'http://example.com/l3'"));
        }

        [Fact]
        public void DeletingAUser_DeletesOrReassignsTheirBookmarks_ThroughTheRegisteredModule()
        {
            NewUser("bm_mia").Post("Bookmark/CreateBookmarkByRightClick", Form("http://example.com/m1", "转给别人", ""));
            NewUser("bm_ned").Post("Bookmark/CreateBookmarkByRightClick", Form("http://example.com/n1", "删掉的", ""));
            InProcessSite.Enter();
            DalroNia.Common.GlobalEventManager.Instance().ExecuteUserDelete(DalroNia.Common.Users.GetUser("bm_mia"), "bm_ned");
            Assert.Equal("bm_ned", Scalar("select Author from pribenix_UserBookmarks where Title = '转给别人'"));
            DalroNia.Common.GlobalEventManager.Instance().ExecuteUserDelete(DalroNia.Common.Users.GetUser("bm_ned"), null);
            Assert.Equal(0L, System.Convert.ToInt64(Scalar("select count(*) from pribenix_Bookmarks where BookmarkUrl in ('http://example.com/m1', 'http://example.com/n1')")));
        }

        [Fact]
        public void User_RecommendsABookmarkToTheirClub_TheClubListsIt_TheManagerRemovesIt()
        {
            var oli = NewUser("bm_oli");
            ClubDomainTests.Sql("insert ignore into pribenix_Clubs (ClubName, DomainName, OwnerUserID) select 'Bookmark Club', 'bmclub', UserID from pribenix_Users where UserName = 'admin'");
            ClubDomainTests.Sql("insert into pribenix_ForumSectionGroups (OwnerID, GroupName, PresentAreaID) select ClubID, 'Bookmark Club', 3 from pribenix_Clubs where DomainName = 'bmclub'");
            ClubDomainTests.Sql("insert into pribenix_ClubMembers (ClubID, UserID, MemberRole) select c.ClubID, u.UserID, 1 from pribenix_Clubs c, pribenix_Users u where c.DomainName = 'bmclub' and u.UserName = 'bm_oli'");
            string clubID = Scalar("select ClubID from pribenix_Clubs where DomainName = 'bmclub'").ToString();
            oli.Post("Bookmark/CreateBookmarkByRightClick", Form("http://example.com/o1", "推荐给群组", ""));
            string id = Scalar("select BookmarkID from pribenix_Bookmarks where BookmarkUrl = 'http://example.com/o1'").ToString();

            Shows("Bookmark Club", oli.Get("Bookmark/Control_RecommendToMyClub?bookmarkID=" + id));
            oli.Post("Bookmark/RecommendBookmarkToMyClub?bookmarkID=" + id, new Dictionary<string, string> { { "clubCommendCheckBox", clubID } });
            Shows("推荐给群组", new WebClient(InstalledSite.BaseUrl).Get("c/bmclub/Bookmark"));
            Shows("推荐给群组", oli.Get("c/bmclub/Bookmark/MyRecommendedBookmarks"));

            var admin = new WebClient(InstalledSite.BaseUrl);
            admin.SignIn("User/login.aspx", InstalledSite.AdminName, InstalledSite.AdminPassword);
            string commendID = Scalar("select CommendID from pribenix_ClubCommendBookmarks where ThreadID = " + id).ToString();
            Shows("推荐给群组", admin.Get("c/bmclub/Bookmark/ManageCommendedBookmarks"));
            admin.Post("c/bmclub/Bookmark/DeleteCommendBookmarkItems", new Dictionary<string, string> { { "commendItemsCheckBoxGroup", commendID } });
            Assert.DoesNotContain("推荐给群组", admin.Html);
            Assert.Equal(0L, System.Convert.ToInt64(Scalar("select count(*) from pribenix_ClubCommendBookmarks where ThreadID = " + id)));
        }

        [Fact]
        public void Points_AreRecordedThroughTheModule_WhenTheSiteEnablesThem()
        {
            NewUser("bm_pat").Post("Bookmark/CreateBookmarkByRightClick", Form("http://example.com/p1", "积分", ""));
            int id = (int)Scalar("select BookmarkID from pribenix_Bookmarks where BookmarkUrl = 'http://example.com/p1'");
            int patID = (int)Scalar("select UserID from pribenix_Users where UserName = 'bm_pat'");
            InProcessSite.Enter();
            DalroNia.Common.SiteSettings settings = DalroNia.Common.SiteSettingsManager.GetSiteSettingsForAdmin();
            settings.EnablePoints = true;
            DalroNia.Common.SiteSettingsManager.Save(settings);
            try
            {
                DalroNia.Bookmark.Bookmarks.CreateComment(new DalroNia.Bookmark.BookmarkComment { BookmarkID = id, UserID = patID, Author = "bm_pat", Comment = "加分" });
            }
            finally
            {
                settings.EnablePoints = false;
                DalroNia.Common.SiteSettingsManager.Save(settings);
            }
            Assert.NotEqual(0L, System.Convert.ToInt64(Scalar("select count(*) from pribenix_UserPointRecords where PointItemName = '评论网摘' and UserID = " + patID)));
        }
    }
}
