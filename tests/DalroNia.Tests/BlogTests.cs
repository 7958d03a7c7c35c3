/*
 * Tests the blog end to end against the running site. Users are registered through WebClient, and
 * posts are created, edited and deleted by hand-built XML-RPC MetaWeblog calls made with Call, S
 * and PostStruct. Results are read back from the XML-RPC replies, RSS feeds, rendered pages and
 * direct SQL through Scalar. Rows that no screen creates, such as recommendations, categories,
 * club commendations and comments, are inserted straight into the tables. Two tests call site code
 * in process after InProcessSite.Enter. All tests share one installed site and database through
 * the "Site" collection, so each uses its own user names.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>The blog: a new user's blog (AutoCreateBlog) and posting over MetaWeblog, found through RSD.</summary>
    [Collection("Site")]
    public class BlogTests
    {
        /// <summary>
        /// Takes the shared InstalledSite fixture only so xUnit sets up the site before these tests
        /// run; nothing is stored.
        /// </summary>
        public BlogTests(InstalledSite site)
        {
        }

        /// <summary>
        /// Opens a new connection for every call and returns the first column of the first row, or
        /// null when there are no rows. Callers that only run an insert add "; select 0" to the
        /// batch, which gives it a result row.
        /// </summary>
        private static object Scalar(string sql)
        {
            using (var connection = new SqlConnection(InstalledSite.ConnectionString))
            {
                connection.Open();
                return new SqlCommand(sql, connection).ExecuteScalar();
            }
        }

        /// <summary>Posts an XML-RPC methodCall; params are already-encoded &lt;value&gt; elements.</summary>
        private static string Call(string url, string method, params string[] values)
        {
            // The method name and values go in as raw text, not escaped, so each value must
            // already be well-formed XML-RPC markup (S and PostStruct build it).
            var body = new StringBuilder("<?xml version=\"1.0\"?><methodCall><methodName>" + method + "</methodName><params>");
            foreach (var v in values)
                body.Append("<param><value>" + v + "</value></param>");
            body.Append("</params></methodCall>");
            // The reply body is returned whatever the HTTP status is, so an XML-RPC fault comes
            // back as text containing <fault>. The .Result calls block until the response has been
            // read.
            using (var client = new HttpClient())
                return client.PostAsync(url, new StringContent(body.ToString(), Encoding.UTF8, "text/xml")).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Wraps text as an XML-RPC string; Call adds the outer &lt;value&gt;. The text is not
        /// escaped.
        /// </summary>
        private static string S(string s) { return "<string>" + s + "</string>"; }

        /// <summary>
        /// Builds the MetaWeblog post struct from title, description and categories. With no
        /// categories the array's data element is left empty. For example, PostStruct("t", "b",
        /// "x") gives a categories array holding exactly one value, &lt;string&gt;x&lt;/string&gt;.
        /// </summary>
        private static string PostStruct(string title, string body, params string[] categories)
        {
            var cats = new StringBuilder();
            foreach (var c in categories)
                cats.Append("<value><string>" + c + "</string></value>");
            return "<struct><member><name>title</name><value><string>" + title + "</string></value></member>"
                + "<member><name>description</name><value><string>" + body + "</string></value></member>"
                + "<member><name>categories</name><value><array><data>" + cats + "</data></array></value></member></struct>";
        }

        [Fact]
        public void NewUser_GetsABlog()
        {
            // Registration alone has to create the blog. Its section name is the user name
            // followed by "的博客", found by joining the section to its owner.
            new WebClient(InstalledSite.BaseUrl).Register("blogowner", "secret1");
            Assert.Equal("blogowner的博客", Scalar("select s.SectionName from pribenix_BlogSections s join pribenix_Users u on u.UserID = s.OwnerUserID where u.UserName = 'blogowner'"));
        }

        [Fact]
        public void MetaWeblog_FoundThroughRsd_PostsEditsListsAndDeletes()
        {
            new WebClient(InstalledSite.BaseUrl).Register("mwuser", "secret2");
            int userID = (int)Scalar("select UserID from pribenix_Users where UserName = 'mwuser'");
            // The RSD document is fetched by the owner's user ID, and the regex takes the apiLink
            // attribute. If the attribute is absent, Groups[1].Value is "" and the EndsWith
            // assertion fails.
            var rsd = new WebClient(InstalledSite.BaseUrl).Get("services/Blog/RSD.ashx?OwnerUserID=" + userID);
            string api = Regex.Match(rsd, "apiLink=\"([^\"]+)\"").Groups[1].Value;
            Assert.EndsWith("/services/Blog/MetaWeblog.ashx", api);

            // The blogger.* methods take an app key first, sent here as an empty string; blogid
            // must equal the user's ID.
            Assert.Contains("<name>blogid</name><value><string>" + userID + "</string>", Call(api, "blogger.getUsersBlogs", S(""), S("mwuser"), S("secret2")));
            Assert.Contains("<name>blogName</name><value><string>mwuser的博客</string>", Call(api, "blogger.getUserInfo", S(""), S("mwuser"), S("secret2")));
            // A wrong password must produce an XML-RPC fault in the body, not a success struct.
            Assert.Contains("<fault>", Call(api, "blogger.getUsersBlogs", S(""), S("mwuser"), S("wrong")));

            // The trailing boolean 1 is the publish flag. One Chinese and one English category are
            // sent so both can be found in getCategories.
            string created = Call(api, "metaWeblog.newPost", S(userID.ToString()), S("mwuser"), S("secret2"), PostStruct("第一篇 hello", "正文 body", "旅行", "travel"), "<boolean>1</boolean>");
            // The new post ID is the first string parameter of the reply. The NotEqual check on
            // the next line confirms that the regex matched.
            string postID = Regex.Match(created, "<params><param><value><string>(\\d+)</string>").Groups[1].Value;
            Assert.NotEqual("", postID);
            string categories = Call(api, "metaWeblog.getCategories", S(userID.ToString()), S("mwuser"), S("secret2"));
            Assert.Contains("<string>旅行</string>", categories);
            Assert.Contains("<string>travel</string>", categories);

            // The edit keeps only the "travel" category, so the post read back must no longer
            // carry "旅行" (checked below).
            Assert.Contains("<boolean>1</boolean>", Call(api, "metaWeblog.editPost", S(postID), S("mwuser"), S("secret2"), PostStruct("改过的 edited", "新正文", "travel"), "<boolean>1</boolean>"));
            string post = Call(api, "metaWeblog.getPost", S(postID), S("mwuser"), S("secret2"));
            Assert.Contains("<string>改过的 edited</string>", post);
            Assert.Contains("<string>新正文</string>", post);
            Assert.DoesNotContain("旅行", post);
            Assert.Contains("<name>postid</name><value><string>" + postID + "</string>", Call(api, "metaWeblog.getRecentPosts", S(userID.ToString()), S("mwuser"), S("secret2"), "<int>10</int>"));

            // The blogger.deletePost arguments are app key, post ID, user, password and publish
            // flag. The post ID is the thread's ThreadID, so afterwards its row must be gone from
            // the threads table.
            Assert.Contains("<boolean>1</boolean>", Call(api, "blogger.deletePost", S(""), S(postID), S("mwuser"), S("secret2"), "<boolean>1</boolean>"));
            Assert.Equal(0, System.Convert.ToInt32(Scalar("select count(*) from pribenix_BlogThreads where ThreadID = " + postID)));
        }
    

        /// <summary>
        /// Deleting a user with no heir must purge their blog threads, blog section and mini-blog
        /// threads. Deleting one with an heir must hand their blog threads to the heir.
        /// </summary>
        [Fact]
        public void UserDeletion_PurgesOrReassignsBlogContent_AndPurgesMiniBlog()
        {
            var site = new WebClient(InstalledSite.BaseUrl);
            foreach (var name in new[] { "gone1", "gone2", "heir" })
                site.Register(name, "secret6");
            string api = InstalledSite.BaseUrl + "services/Blog/MetaWeblog.ashx";
            int gone1 = (int)Scalar("select UserID from pribenix_Users where UserName = 'gone1'");
            int gone2 = (int)Scalar("select UserID from pribenix_Users where UserName = 'gone2'");
            int heir = (int)Scalar("select UserID from pribenix_Users where UserName = 'heir'");
            // Each user owns one post before deletion, so the count of two checks the starting
            // state.
            Call(api, "metaWeblog.newPost", S(gone1.ToString()), S("gone1"), S("secret6"), PostStruct("post of gone1", "body", "tag"), "<boolean>1</boolean>");
            Call(api, "metaWeblog.newPost", S(gone2.ToString()), S("gone2"), S("secret6"), PostStruct("post of gone2", "body", "tag"), "<boolean>1</boolean>");
            Assert.Equal(2, System.Convert.ToInt32(Scalar("select count(*) from pribenix_BlogThreads where OwnerUserID in (" + gone1 + ", " + gone2 + ")")));
            // A mini-blog row is inserted directly, because only the purge of gone1 should remove
            // it.
            Scalar("insert into pribenix_MiniBlogThreads (OwnerUserID, UserID, Body) values (" + gone1 + ", " + gone1 + ", 'mini'); select 0");

            // From here the test calls GlobalEventManager directly instead of going through a
            // page. A null heir name means no one inherits the content.
            InProcessSite.Enter();
            DalroNia.Common.GlobalEventManager.Instance().ExecuteUserDelete(DalroNia.Common.Users.GetUser(gone1, false), null);
            DalroNia.Common.GlobalEventManager.Instance().ExecuteUserDelete(DalroNia.Common.Users.GetUser(gone2, false), "heir");

            // Template of table, key column and ID, filled in by each count below.
            string count = "select count(*) from {0} where {1} = {2}";
            Assert.Equal(0, System.Convert.ToInt32(Scalar(string.Format(count, "pribenix_BlogThreads", "OwnerUserID", gone1))));
            Assert.Equal(0, System.Convert.ToInt32(Scalar(string.Format(count, "pribenix_BlogSections", "OwnerUserID", gone1))));
            Assert.Equal(0, System.Convert.ToInt32(Scalar(string.Format(count, "pribenix_MiniBlogThreads", "OwnerUserID", gone1))));
            Assert.Equal(0, System.Convert.ToInt32(Scalar(string.Format(count, "pribenix_BlogThreads", "OwnerUserID", gone2))));
            // heir made no posts of their own, so the only thread they own is the one passed on
            // from gone2.
            Assert.Equal("post of gone2", Scalar("select Subject from pribenix_BlogThreads where OwnerUserID = " + heir));
        }
    

        [Fact]
        public void Rss_OfPostsByTagAndOfComments_AndCommentUrlRedirects()
        {
            new WebClient(InstalledSite.BaseUrl).Register("rssuser", "secret7");
            int userID = (int)Scalar("select UserID from pribenix_Users where UserName = 'rssuser'");
            string api = InstalledSite.BaseUrl + "services/Blog/MetaWeblog.ashx";
            Call(api, "metaWeblog.newPost", S(userID.ToString()), S("rssuser"), S("secret7"), PostStruct("apple post", "a", "fruit"), "<boolean>1</boolean>");
            string second = Call(api, "metaWeblog.newPost", S(userID.ToString()), S("rssuser"), S("secret7"), PostStruct("car post", "c", "car"), "<boolean>1</boolean>");
            // The first digits-only string in the newPost reply is the new thread's ID.
            string threadID = Regex.Match(second, "<string>(\\d+)</string>").Groups[1].Value;
            // A guest comment is inserted straight into the table, with UserID 0 and author
            // 'guest'.
            Scalar("insert into pribenix_BlogComments (ThreadID, OwnerUserID, UserID, Author, Body) values (" + threadID + ", " + userID + ", 0, 'guest', 'great car'); select 0");
            // Takes the highest PostID in the comments table, which is the row just inserted; it
            // becomes the redirect's anchor.
            int postID = (int)Scalar("select max(PostID) from pribenix_BlogComments");

            var reader = new WebClient(InstalledSite.BaseUrl);
            var all = System.Xml.Linq.XDocument.Parse(reader.Get("services/Blog/Rss.ashx?UserDomainName=rssuser"));
            // The feed lists newest first, so "car post", created second, comes before "apple
            // post".
            Assert.Equal(new[] { "car post", "apple post" }, all.Descendants("item").Select(i => (string)i.Element("title")));
            var byTag = System.Xml.Linq.XDocument.Parse(reader.Get("services/Blog/Rss.ashx?UserDomainName=rssuser&TagName=fruit"));
            Assert.Equal(new[] { "apple post" }, byTag.Descendants("item").Select(i => (string)i.Element("title")));
            var comments = System.Xml.Linq.XDocument.Parse(reader.Get("services/Blog/CommentRss.ashx?UserDomainName=rssuser&ThreadID=" + threadID));
            Assert.Equal(new[] { "great car" }, comments.Descendants("item").Select(i => (string)i.Element("description")));
            // A feed for a user who does not exist must still answer 200 OK rather than an error
            // status.
            reader.Get("services/Blog/Rss.ashx?UserDomainName=nosuchuser");
            Assert.Equal(System.Net.HttpStatusCode.OK, reader.Status);

            // Redirects are not followed, so the 301 status and its Location header can be
            // checked.
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                var response = client.GetAsync(InstalledSite.BaseUrl + "services/Blog/CommentUrl.ashx?ThreadID=" + threadID + "&anchorPostID=" + postID).Result;
                Assert.Equal(301, (int)response.StatusCode);
                // The target is the thread page of the post owner's space at page 1, with the
                // comment's PostID as the fragment.
                Assert.EndsWith("/u/rssuser/Blog/ShowBlogThread/" + threadID + "?pageIndex=1#" + postID, response.Headers.Location.ToString());
            }
        }
    

        [Fact]
        public void ClubBlog_ListsRecommendedPosts_ItsManagerRemovesOneAndSeveral()
        {
            new WebClient(InstalledSite.BaseUrl).Register("clubblogger", "secret8");
            int userID = (int)Scalar("select UserID from pribenix_Users where UserName = 'clubblogger'");
            string api = InstalledSite.BaseUrl + "services/Blog/MetaWeblog.ashx";
            // Posts three threads and keeps their IDs, in creation order, for the commendations
            // and deletions below.
            var threadIDs = new[] { "first pick", "second pick", "third pick" }.Select(subject => Regex.Match(
                Call(api, "metaWeblog.newPost", S(userID.ToString()), S("clubblogger"), S("secret8"), PostStruct(subject, "body"), "<boolean>1</boolean>"),
                "<string>(\\d+)</string>").Groups[1].Value).ToArray();
            // A club owned by admin and a forum section group for it are seeded by SQL, because no
            // screen in this test creates them.
            ClubDomainTests.Sql("insert ignore into pribenix_Clubs (ClubName, DomainName, OwnerUserID) select 'Blog Club', 'blogclub', UserID from pribenix_Users where UserName = 'admin'");
            ClubDomainTests.Sql("insert into pribenix_ForumSectionGroups (OwnerID, GroupName, PresentAreaID) select ClubID, 'Blog Club', 3 from pribenix_Clubs where DomainName = 'blogclub'");
            int clubID = (int)Scalar("select ClubID from pribenix_Clubs where DomainName = 'blogclub'");
            // Commends every thread to the club, copying subject and author from the thread. The
            // thread's author also stands as the commender.
            foreach (var id in threadIDs)
                Scalar("insert into pribenix_ClubCommendBlogThreads (ThreadID, ClubID, Subject, Author, AuthorUserID, Commender, CommenderUserID) select ThreadID, "
                    + clubID + ", Subject, Author, OwnerUserID, Author, OwnerUserID from pribenix_BlogThreads where ThreadID = " + id + "; select 0");
            // Looks up the commendation row of a thread. The delete form identifies items by
            // CommendID, not by ThreadID.
            Func<string, string> commendID = id => Scalar("select CommendID from pribenix_ClubCommendBlogThreads where ThreadID = " + id).ToString();

            // The club blog home page is open to anonymous visitors and lists the commended posts.
            string home = new WebClient(InstalledSite.BaseUrl).Get("c/blogclub/Blog");
            Assert.Contains("first pick", home);
            Assert.Contains("third pick", home);

            var admin = new WebClient(InstalledSite.BaseUrl);
            admin.SignIn("User/login.aspx", InstalledSite.AdminName, InstalledSite.AdminPassword);
            Assert.Contains("second pick", admin.Get("c/blogclub/Blog/ManageCommendedBlogThreads"));
            // Removing one item must leave the others: the page returned after the post shows
            // "second pick" but no longer "first pick".
            admin.Post("c/blogclub/Blog/DeleteCommendBlogThreadsItems", new Dictionary<string, string> { { "commendItemsCheckBoxGroup", commendID(threadIDs[0]) } });
            Assert.DoesNotContain("first pick", admin.Html);
            Assert.Contains("second pick", admin.Html);
            // Several CommendIDs go in one comma-separated field, so the remaining two are removed
            // at once and the club has no commendations left.
            admin.Post("c/blogclub/Blog/DeleteCommendBlogThreadsItems", new Dictionary<string, string> { { "commendItemsCheckBoxGroup", commendID(threadIDs[1]) + "," + commendID(threadIDs[2]) } });
            Assert.Equal(0, System.Convert.ToInt32(Scalar("select count(*) from pribenix_ClubCommendBlogThreads where ClubID = " + clubID)));
        }

        [Fact]
        public void Channel_ListsByCategoryAndTag_Ranks_Recommends_AndSearchesChineseAndEnglish()
        {
            new WebClient(InstalledSite.BaseUrl).Register("channeluser", "secret9");
            int userID = (int)Scalar("select UserID from pribenix_Users where UserName = 'channeluser'");
            string api = InstalledSite.BaseUrl + "services/Blog/MetaWeblog.ashx";
            string created = Call(api, "metaWeblog.newPost", S(userID.ToString()), S("channeluser"), S("secret9"), PostStruct("频道日志 zebra", "长城 walking on the wall", "风景"), "<boolean>1</boolean>");
            string threadID = Regex.Match(created, "<string>(\\d+)</string>").Groups[1].Value;
            // A recommended item and a site category are seeded directly, then the thread is
            // assigned to that category. The channel pages below read these rows.
            Scalar("insert into pribenix_RecommendedItems (ApplicationID, CommendTypeID, ItemID, ItemName) values (111, 111001, " + threadID + ", '推荐的频道日志'); select 0");
            Scalar("insert into pribenix_SiteCategories (CategoryID, ParentID, ApplicationID, CategoryName) values (11101, 0, 111, '游记'); update pribenix_BlogThreads set SiteCategoryID = 11101 where ThreadID = " + threadID + "; select 0");

            var web = new WebClient(InstalledSite.BaseUrl);
            Assert.Contains("推荐的频道日志", web.Get("Blog"));
            Assert.Contains("频道日志 zebra", web.Get("Blog/ListBlogThreadsByCategory?categoryID=11101"));
            Assert.Contains("频道日志 zebra", web.Get("Blog/ListBlogThreadsByTag?tagName=" + Uri.EscapeDataString("风景")));
            Assert.Contains("风景", web.Get("Blog/BlogTagMap"));
            Assert.Contains("channeluser的博客", web.Get("Blog/BlogRanks"));
            Assert.Contains("频道日志 zebra", web.Get("Blog/BlogThreadRanks?categoryID=0"));

            string english = "", chinese = "";
            // Search results can lag behind the post. The loop retries once a second, up to 30
            // times, until both the English and the Chinese keyword search list the thread, and
            // stops early when they do.
            for (int i = 0; i < 30 && !(english.Contains("data-thread-id=\"" + threadID + "\"") && chinese.Contains("data-thread-id=\"" + threadID + "\"")); i++)
            {
                System.Threading.Thread.Sleep(1000);
                english = web.Get("Blog/Search?Keyword=zebra");
                chinese = web.Get("Blog/Search?Keyword=" + Uri.EscapeDataString("长城"));
            }
            Assert.Contains("data-thread-id=\"" + threadID + "\"", english);
            Assert.Contains("data-thread-id=\"" + threadID + "\"", chinese);
            // A word from the body, not the title, must also find the post.
            Assert.Contains("data-thread-id=\"" + threadID + "\"", web.Get("Blog/Search?Keyword=walking"));

            // A post turned back into a draft leaves the search results
            Call(api, "metaWeblog.editPost", S(threadID), S("channeluser"), S("secret9"), PostStruct("频道日志 zebra", "长城 walking on the wall", "风景"), "<boolean>0</boolean>");
            // The publish flag 0 turns the post back into a draft. The loop waits while the
            // English search still lists it.
            for (int i = 0; i < 30 && english.Contains("data-thread-id=\"" + threadID + "\""); i++)
            {
                System.Threading.Thread.Sleep(1000);
                english = web.Get("Blog/Search?Keyword=zebra");
            }
            Assert.DoesNotContain("data-thread-id=\"" + threadID + "\"", english);
        }

        [Fact]
        public void Rating_APost_EarnsPoints_AndListsTheRatingUsers()
        {
            new WebClient(InstalledSite.BaseUrl).Register("rateauthor", "secret10");
            int authorID = (int)Scalar("select UserID from pribenix_Users where UserName = 'rateauthor'");
            string threadID = Regex.Match(Call(InstalledSite.BaseUrl + "services/Blog/MetaWeblog.ashx", "metaWeblog.newPost", S(authorID.ToString()), S("rateauthor"), S("secret10"),
                PostStruct("rate me", "body"), "<boolean>1</boolean>"), "<string>(\\d+)</string>").Groups[1].Value;
            var rater = new WebClient(InstalledSite.BaseUrl);
            rater.Register("blograter", "secret11");
            rater.SignIn("User/login.aspx", "blograter", "secret11");
            int raterID = (int)Scalar("select UserID from pribenix_Users where UserName = 'blograter'");

            // Before any rating the list of rating users is empty: no data-user-id attribute
            // appears.
            Assert.DoesNotContain("data-user-id", rater.Get("Blog/Control_ListRatingUsers?itemID=" + threadID));
            // The rater, who is signed in, rates the thread with the value 4 through a plain GET.
            rater.Get("Blog/Rate?itemID=" + threadID + "&value=4");
            Assert.Contains("data-user-id=\"" + raterID + "\"", rater.Get("Blog/Control_ListRatingUsers?itemID=" + threadID));
            // coalesce turns "no point records" into 0, so the assertion needs exactly one point
            // for this rating under the rating item name.
            Assert.Equal(1, System.Convert.ToInt32(Scalar("select coalesce(sum(Points), 0) from pribenix_UserPointRecords where UserID = " + raterID + " and PointItemName = '为日志评分'")));
        }

        [Fact]
        public void EditorAttachments_UploadListPickDelete_PhotoServed_TemporaryJoinTheNewPost()
        {
            var user = new WebClient(InstalledSite.BaseUrl);
            user.Register("attachuser", "secret12");
            user.SignIn("User/login.aspx", "attachuser", "secret12");
            int userID = (int)Scalar("select UserID from pribenix_Users where UserName = 'attachuser'");
            // The image upload form must list jpg among its allowed types. Its hidden
            // currentUserID value is HTML-decoded and posted back unchanged, and associateID 0
            // means the attachment belongs to no post yet.
            string form = user.Get("Blog/Control_UploadBlogAttachment?isImage=true");
            Assert.Contains("*.jpg;", form);
            var fields = new Dictionary<string, string> { { "currentUserID", System.Net.WebUtility.HtmlDecode(Regex.Match(form, "name=\"currentUserID\" value=\"([^\"]+)\"").Groups[1].Value) }, { "associateID", "0" } };
            byte[] picture;
            // A blank 40×30 PNG is generated in memory, so the bytes the photo handler serves can
            // be compared with it exactly.
            using (var bitmap = new System.Drawing.Bitmap(40, 30))
            using (var stream = new System.IO.MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                picture = stream.ToArray();
            }
            Assert.Equal("{ok:true}", user.PostFile("Services/Blog/UploadAttachments.ashx", fields, "Filedata", "pic.png", picture));
            // A text file is accepted by the same handler and gets the same {ok:true} answer as
            // the image.
            Assert.Equal("{ok:true}", user.PostFile("Services/Blog/UploadAttachments.ashx", fields, "Filedata", "notes.txt", Encoding.UTF8.GetBytes("notes")));

            string list = user.Get("Blog/UserContentSelector_ListBlogAttachments");
            // Each regex takes the ID of an attachment whose thread ID is 0, that is, not yet
            // attached to a post.
            string pictureID = Regex.Match(list, "data-attachment-id=\"(\\d+)\" data-thread-id=\"0\">\\s*pic.png").Groups[1].Value;
            string notesID = Regex.Match(list, "data-attachment-id=\"(\\d+)\" data-thread-id=\"0\">\\s*notes.txt").Groups[1].Value;
            Assert.Contains("BlogPhoto.ashx?AttachmentID=" + pictureID, user.Get("Blog/UserContentSelector_UpdateBlogAttachments?isImage=true"));
            // The Original photo type must return the uploaded bytes unchanged.
            Assert.Equal(picture, user.GetBytes("Services/Blog/BlogPhoto.ashx?AttachmentID=" + pictureID + "&PhotoType=Original"));

            // The page returned by the delete no longer lists the text file's attachment.
            Assert.DoesNotContain("data-attachment-id=\"" + notesID + "\"", user.Get("Blog/DeleteBlogAttachment?attachmentID=" + notesID));
            // Creating a post must attach the user's temporary attachments to it: the picture's
            // thread ID changes from 0 to the new thread, and its bytes are still served.
            string threadID = Regex.Match(Call(InstalledSite.BaseUrl + "services/Blog/MetaWeblog.ashx", "metaWeblog.newPost", S(userID.ToString()), S("attachuser"), S("secret12"),
                PostStruct("with picture", "body"), "<boolean>1</boolean>"), "<string>(\\d+)</string>").Groups[1].Value;
            Assert.Contains("data-attachment-id=\"" + pictureID + "\" data-thread-id=\"" + threadID + "\"", user.Get("Blog/UserContentSelector_ListBlogAttachments"));
            Assert.Equal(picture, user.GetBytes("Services/Blog/BlogPhoto.ashx?AttachmentID=" + pictureID + "&PhotoType=Original"));
        }
    }
}
