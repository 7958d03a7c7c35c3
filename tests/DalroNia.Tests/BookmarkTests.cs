using System.Collections.Generic;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>Bookmark (网摘): the user's space ~/u/{name}/Bookmark, the channel ~/Bookmark, the back office.</summary>
    [Collection("Site")]
    public class BookmarkTests
    {
        public BookmarkTests(InstalledSite site)
        {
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
            Shows("示例二", alice.Get("Bookmark"));

            string bookmarkID = Scalar("select BookmarkID from pribenix_Bookmarks where BookmarkUrl = 'http://example.com/a2'").ToString();
            var bob = NewUser("bm_bob");
            bob.Get("Bookmark/Control_CopyToMyBookmark?bookmarkID=" + bookmarkID);
            bob.Post("Bookmark/CreateBookmark?isCopy=true", Form("http://example.com/a2", "示例二", "收藏"));
            Assert.Equal(2, (int)Scalar("select UserCount from pribenix_Bookmarks where BookmarkID = " + bookmarkID));
            Shows("bm_bob", bob.Get("Bookmark/B-" + bookmarkID));
        }
    }
}
