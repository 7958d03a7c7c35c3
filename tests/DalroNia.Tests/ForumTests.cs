/*
 * Exercises the forum against the shared installed site, partly over HTTP and partly inside the
 * test process. Helpers insert a group, section, thread and first post with SQL, and register and
 * sign in users. They also reach the HttpClient inside WebClient, so uploads and downloads go
 * through the client that signed in. Upload tokens are encrypted here with the site's machine
 * keys, read from its web.config, so the site's handler can decrypt them. Other tests raise module
 * events directly, build the search index from the threads and check section permissions.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Configuration;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web.Configuration;
using DalroNia.Club;
using DalroNia.Common;
using DalroNia.Forum;
using DalroNia.LuceneSearch;
using Xunit;

namespace DalroNia.Tests
{
    using File = System.IO.File;

    /// <summary>
    /// Forum jobs. Sections, threads and posts are input made in the database (no first-commit screen writes them):
    /// the tests insert them with SQL, then drive the site's handlers over HTTP.
    /// </summary>
    [Collection("Site")]
    public class ForumTests
    {
        private readonly InstalledSite site;

        /// <summary>
        /// xUnit builds a new instance for every test, so Enter runs before each one. In-process
        /// calls in the tests therefore need no Enter of their own.
        /// </summary>
        public ForumTests(InstalledSite site)
        {
            this.site = site;
            InProcessSite.Enter();
        }

        #region helpers

        internal static object Sql(string sql)
        {
            // The insert and the identity query share one open connection because last_insert_id()
            // reports the ID generated on that connection. Callers use the result as the new row's
            // ID and ignore it for updates and deletes.
            using (var connection = new SqlConnection(InstalledSite.ConnectionString))
            {
                connection.Open();
                new SqlCommand(sql, connection).ExecuteNonQuery();
                return new SqlCommand("select last_insert_id()", connection).ExecuteScalar();
            }
        }

        /// <summary>
        /// Converts the first column of the first row to int. A query that returns no rows gives
        /// null, which Convert.ToInt32 turns into 0.
        /// </summary>
        internal static int Scalar(string sql)
        {
            using (var connection = new SqlConnection(InstalledSite.ConnectionString))
            {
                connection.Open();
                return Convert.ToInt32(new SqlCommand(sql, connection).ExecuteScalar());
            }
        }

        /// <summary>A channel section (group in the channel area) with one thread by the user; returns (sectionID, threadID, postID).</summary>
        internal static int[] SectionWithThread(int userID, string userName, string subject, string body)
        {
            // Each call makes its own group and section, so tests never share a section.
            // sectionID, threadID and postID are taken from the IDs their inserts generated.
            int groupID = Convert.ToInt32(Sql("insert into pribenix_ForumSectionGroups (OwnerID, GroupName, PresentAreaID) values (0, '频道论坛', 11)"));
            int sectionID = Convert.ToInt32(Sql("insert into pribenix_ForumSections (GroupID, SectionName) values (" + groupID + ", '版块')"));
            int threadID = Convert.ToInt32(Sql("insert into pribenix_ForumThreads (SectionID, GroupID, UserID, Author, Subject) values ("
                + sectionID + ", " + groupID + ", " + userID + ", '" + userName + "', '" + subject + "')"));
            int postID = Convert.ToInt32(Sql("insert into pribenix_ForumPosts (ThreadID, SectionID, UserID, Author, Subject, Body) values ("
                + threadID + ", " + sectionID + ", " + userID + ", '" + userName + "', '" + subject + "', '" + body + "')"));
            // The thread is inserted before its post exists, so its PostID is filled in afterwards
            // from the post's new ID.
            Sql("update pribenix_ForumThreads set PostID = " + postID + " where ThreadID = " + threadID);
            return new[] { sectionID, threadID, postID };
        }

        /// <summary>
        /// Every user gets the password secret1. The returned client has already signed in, and
        /// userID is read back by user name.
        /// </summary>
        internal static WebClient NewUser(string userName, out int userID)
        {
            var browser = new WebClient(InstalledSite.BaseUrl);
            browser.Register(userName, "secret1");
            browser.SignIn("User/login.aspx", userName, "secret1");
            userID = Scalar("select UserID from pribenix_Users where UserName = '" + userName + "'");
            return browser;
        }

        private static HttpClient Http(WebClient browser)
        {
            // Reads WebClient's private client field by reflection, so requests go out from the
            // same client that registered and signed in. If the field is absent, GetField returns
            // null and the call throws.
            return (HttpClient)typeof(WebClient).GetField("client", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(browser);
        }

        /// <summary>
        /// The token EncryptManager makes on the site for this user: the test process takes the site's machine key from web.config.
        /// </summary>
        internal static string Token(int userID)
        {
            var section = (MachineKeySection)WebConfigurationManager.GetWebApplicationSection("system.web/machineKey");
            // MachineKeySection is read-only once loaded. Clearing its private readOnly flag lets
            // the keys below be assigned.
            typeof(ConfigurationElement).GetField("readOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(section, false);
            string config = File.ReadAllText(Path.Combine(InProcessSite.WebRoot, "web.config"));
            // The keys are matched as hex strings in the site's own web.config, so the token is
            // encrypted with the same keys and algorithms the site decrypts with.
            section.ValidationKey = Regex.Match(config, "validationKey=\"([0-9A-F]+)\"").Groups[1].Value;
            section.DecryptionKey = Regex.Match(config, "decryptionKey=\"([0-9A-F]+)\"").Groups[1].Value;
            section.Validation = MachineKeyValidation.SHA1;
            section.Decryption = "AES";
            return EncryptManager.EncryptTokenForInviteFriend(userID.ToString());
        }

        /// <summary>
        /// Posts the form to the site's attachment handler and returns the response body.
        /// associateID carries the post and ownerID the section, and a postID of 0 makes the
        /// attachment temporary. Blocking on Result keeps each test sequential.
        /// </summary>
        private static string Upload(WebClient browser, int userID, int postID, int sectionID, string fileName, string content)
        {
            var form = new MultipartFormDataContent();
            form.Add(new StringContent(Token(userID)), "currentUserID");
            form.Add(new StringContent(postID.ToString()), "associateID");
            form.Add(new StringContent(sectionID.ToString()), "ownerID");
            form.Add(new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(content)), "Filedata", fileName);
            return Http(browser).PostAsync("Services/Forum/UploadAttachments.ashx", form).Result.Content.ReadAsStringAsync().Result;
        }

        #endregion

        [Fact]
        public void UploadAttachment_ToPost_AndTemporary_RefusedExtensionNotStored()
        {
            int userID;
            WebClient browser = NewUser("forumup", out userID);
            int[] ids = SectionWithThread(userID, "forumup", "上传", "正文");

            // The handler answers with the literal {ok:true}, and the row must carry both the post
            // and the section it was sent with.
            Assert.Equal("{ok:true}", Upload(browser, userID, ids[2], ids[0], "notes.txt", "attached text"));
            Assert.Equal(1, Scalar("select count(*) from pribenix_ForumAttachments where PostID = " + ids[2] + " and SectionID = " + ids[0] + " and FriendlyFileName = 'notes.txt'"));

            // With post 0 the attachment is stored as temporary, so it is found by user instead of
            // by post.
            Upload(browser, userID, 0, ids[0], "draft.txt", "temporary text");
            Assert.Equal(1, Scalar("select count(*) from pribenix_ForumAttachments where PostID = 0 and UserID = " + userID + " and FriendlyFileName = 'draft.txt'"));

            // The refused extension leaves no row at all, whatever the handler's answer, which is
            // not checked.
            Upload(browser, userID, ids[2], ids[0], "virus.exe", "MZ");
            Assert.Equal(0, Scalar("select count(*) from pribenix_ForumAttachments where FriendlyFileName = 'virus.exe'"));
        }

        [Fact]
        public void AttachmentHandler_ChecksPrice_Records_Answers304_And404()
        {
            int ownerID, buyerID;
            WebClient owner = NewUser("forumowner", out ownerID);
            WebClient buyer = NewUser("forumbuyer", out buyerID);
            int[] ids = SectionWithThread(ownerID, "forumowner", "下载", "正文");
            Upload(owner, ownerID, ids[2], ids[0], "book.txt", "the book");
            int attachmentID = Scalar("select AttachmentID from pribenix_ForumAttachments where PostID = " + ids[2]);
            string url = "Services/Forum/Attachment.ashx?AttachmentID=" + attachmentID;

            HttpResponseMessage response = Http(buyer).GetAsync(url).Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("the book", response.Content.ReadAsStringAsync().Result);
            // A successful download by a signed-in user records one download row for that user.
            Assert.Equal(1, Scalar("select count(*) from pribenix_ForumAttachmentDownloads where AttachmentID = " + attachmentID + " and UserID = " + buyerID));

            var conditional = new HttpRequestMessage(HttpMethod.Get, url);
            // An If-Modified-Since a minute after the current time is later than the attachment's
            // own time, so the handler answers 304 with no body.
            conditional.Headers.IfModifiedSince = DateTimeOffset.UtcNow.AddMinutes(1);
            Assert.Equal(HttpStatusCode.NotModified, Http(buyer).SendAsync(conditional).Result.StatusCode);

            // Once the attachment has a price, a buyer without a pay record gets 404 on the priced
            // URL, while the owner still gets 200.
            Sql("update pribenix_ForumAttachments set Price = 5 where AttachmentID = " + attachmentID);
            string priced = "Services/Forum/Attachment.ashx?AttachmentID=" + attachmentID + "&p=1";
            Assert.Equal(HttpStatusCode.NotFound, Http(buyer).GetAsync(priced).Result.StatusCode);
            Assert.Equal(HttpStatusCode.OK, Http(owner).GetAsync(priced).Result.StatusCode);
            // After the pay record is inserted, the same buyer gets 200.
            Sql("insert into pribenix_ForumAttachmentPayRecords (AttachmentID, UserID, Price) values (" + attachmentID + ", " + buyerID + ", 5)");
            Assert.Equal(HttpStatusCode.OK, Http(buyer).GetAsync(priced + "&paid=1").Result.StatusCode);

            // An attachment ID with no row also answers 404 instead of failing.
            Assert.Equal(HttpStatusCode.NotFound, Http(buyer).GetAsync("Services/Forum/Attachment.ashx?AttachmentID=999999").Result.StatusCode);

            // the download counter's queue is written by the task runner's CountersTask
            int counted = Scalar("select DownloadCount from pribenix_ForumAttachments where AttachmentID = " + attachmentID);
            // One increase is queued and CountersTask runs directly to write it. The count must
            // rise by exactly one from the value read just above.
            CounterFactory.IncreaseCount<ForumAttachmentCounter>(IncreasableCountTypes.AttachmentDownloadCount, attachmentID);
            new DalroNia.Tasks.CountersTask().Execute(null);
            Assert.Equal(counted + 1, Scalar("select DownloadCount from pribenix_ForumAttachments where AttachmentID = " + attachmentID));
        }

        [Fact]
        public void SectionLogoHandler_ServesTheLogo()
        {
            int userID;
            WebClient browser = NewUser("forumlogo", out userID);
            int sectionID = SectionWithThread(userID, "forumlogo", "标志", "正文")[0];
            Sql("update pribenix_ForumSections set LogoUrl = '" + sectionID + ".jpg' where SectionID = " + sectionID);
            // The storage path splits the nine-digit zero-padded ID into three directories. For
            // section 42 the padded ID is 000000042, and the path is 000/000/042/42.jpg.
            string padded = sectionID.ToString().PadLeft(9, '0');
            string directory = Path.Combine(InProcessSite.WebRoot, "Uploads", "ForumSectionLogoStorage", padded.Substring(0, 3), padded.Substring(3, 3), padded.Substring(6, 3));
            Directory.CreateDirectory(directory);
            // These four bytes are the logo file. The response must return them unchanged and
            // typed image/jpeg.
            File.WriteAllBytes(Path.Combine(directory, sectionID + ".jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });

            HttpResponseMessage response = Http(browser).GetAsync("Services/Forum/SectionLogo.ashx?sectionID=" + sectionID).Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("image/jpeg", response.Content.Headers.ContentType.MediaType);
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }, response.Content.ReadAsByteArrayAsync().Result);
        }

        /// <summary>
        /// Raises one of the club event manager's events as club code would (nothing built raises club changes yet).
        /// </summary>
        private static void RaiseClubChange(string key, Club.Club club, ObjectState state)
        {
            // The handler list and the event key are read by name through reflection. If no
            // handler is registered for the key, the delegate lookup yields null and the call
            // throws.
            ClubEventManager manager = ClubEventManager.Instance();
            var events = (System.ComponentModel.EventHandlerList)typeof(ClubEventManager).GetField("Events", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
            object eventKey = typeof(ClubEventManager).GetField(key, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            ((ClubEventHandler)events[eventKey])(club, new GlobalEventArgs(state));
        }

        [Fact]
        public void Modules_TemporaryAttachmentsJoinPost_ActivitiesRecorded_UserDeletion_ClubForum()
        {
            int userID, otherID;
            WebClient browser = NewUser("forummod", out userID);
            NewUser("forumheir", out otherID);
            int[] ids = SectionWithThread(userID, "forummod", "模块", "正文");

            // a temporary attachment joins the reply when ForumPosts creates it
            Upload(browser, userID, 0, ids[0], "later.txt", "joins the post");
            // Creating the reply moves the user's temporary attachment onto it and records a user
            // activity pointing at the reply.
            ForumPost reply = ForumPosts.CreatePost(new ForumPost { ParentID = ids[2], ThreadID = ids[1], SectionID = ids[0], UserID = userID, Author = "forummod", Subject = "回复", Body = "回复正文" });
            Assert.True(reply.PostID > 0);
            Assert.Equal(reply.PostID, Scalar("select PostID from pribenix_ForumAttachments where FriendlyFileName = 'later.txt' and UserID = " + userID));
            Assert.Equal(1, Scalar("select count(*) from pribenix_UserActivities where ActivityItemID = 113002 and LeadingActorUserID = " + userID + " and RelativeItemID = " + reply.PostID));
            // a new user gets the forum application
            Assert.Equal(1, Scalar("select count(*) from pribenix_UserApplicationSettings where ApplicationID = 113 and UserID = " + userID));

            // a reply by another user notifies the author of the post it answers
            int replierID;
            NewUser("forumreply", out replierID);
            ForumPosts.CreatePost(new ForumPost { ParentID = ids[2], ThreadID = ids[1], SectionID = ids[0], UserID = replierID, Author = "forumreply", Subject = "再回复", Body = "另一人的回复" });
            // The notice goes to the author of the post being answered, with the thread as its
            // related item.
            Assert.Equal(1, Scalar("select count(*) from pribenix_NoticeRecords where NoticeItemKey = 'NewForumPost' and UserID = " + userID + " and LeadingActorUserID = " + replierID + " and RelativeItemID = " + ids[1]));

            // the global event manager raises a user's deletion: content reassigned, or deleted
            GlobalEventManager.Instance().ExecuteUserDelete(Users.GetUser(userID, false), "forumheir");
            Assert.Equal(2, Scalar("select count(*) from pribenix_ForumPosts where UserID = " + otherID));
            // With no heir, the user's posts are deleted instead of being moved.
            GlobalEventManager.Instance().ExecuteUserDelete(Users.GetUser(otherID, false), null);
            Assert.Equal(0, Scalar("select count(*) from pribenix_ForumPosts where UserID = " + otherID));

            // the club event manager raises a club's creation, then its deletion
            var club = new Club.Club { ClubID = 7001, ClubName = "论坛圈子", ForumGroupOption = ForumGroupOptions.None };
            // Club creation must add a group owned by the club in present area 3, holding one
            // section named 默认版块.
            RaiseClubChange("EventKey_AfterClubChange", club, ObjectState.Create);
            Assert.Equal(1, Scalar("select count(*) from pribenix_ForumSections S join pribenix_ForumSectionGroups G on G.GroupID = S.GroupID where G.OwnerID = 7001 and G.PresentAreaID = 3 and S.SectionName = '默认版块'"));

            // a new thread in the club's forum is a club activity sent to the club's members
            Sql("insert into pribenix_Clubs (ClubID, ClubName, DomainName, OwnerUserID) values (7001, '论坛圈子', 'forumclub', " + replierID + ")");
            Sql("insert into pribenix_ClubMembers (ClubID, UserID, MemberRole) values (7001, " + replierID + ", 1)");
            // The club thread is placed in the default section the create event made. The nested
            // Sql on the next line inserts the first post and passes its ID into the update.
            int clubThread = Convert.ToInt32(Sql("insert into pribenix_ForumThreads (SectionID, GroupID, UserID, Author, Subject) select S.SectionID, S.GroupID, "
                + replierID + ", 'forumreply', '圈子主题' from pribenix_ForumSections S join pribenix_ForumSectionGroups G on G.GroupID = S.GroupID where G.OwnerID = 7001"));
            Sql("update pribenix_ForumThreads set PostID = " + Sql("insert into pribenix_ForumPosts (ThreadID, SectionID, UserID, Author, Subject, Body) select ThreadID, SectionID, UserID, Author, Subject, '正文' from pribenix_ForumThreads where ThreadID = " + clubThread) + " where ThreadID = " + clubThread);
            ForumEvents.AfterForumThreadChange(ForumThreads.GetThread(clubThread, true), ObjectState.Create);
            Assert.Equal(1, Scalar("select count(*) from pribenix_ClubActivities A join pribenix_ClubActivitiesOfMembers M on M.ActivityID = A.ActivityID where A.ClubID = 7001 and A.RelativeItemID = " + clubThread + " and M.UserID = " + replierID));
            // The club row is removed before the delete is raised. The last assertion counts 默认版块
            // sections across the whole site, so it also needs no other club's default section to
            // remain.
            Sql("delete from pribenix_Clubs where ClubID = 7001");
            RaiseClubChange("EventKey_BeforeClubChange", club, ObjectState.Delete);
            Assert.Equal(0, Scalar("select count(*) from pribenix_ForumSectionGroups where OwnerID = 7001"));
            Assert.Equal(0, Scalar("select count(*) from pribenix_ForumSections where SectionName = '默认版块'"));
        }

        [Fact]
        public void ForumSearch_IndexBuiltFromThreads_FoundByChineseAndEnglishKeywords()
        {
            int userID;
            NewUser("forumfind", out userID);
            int[] shanghai = SectionWithThread(userID, "forumfind", "上海的论坛主题", "黄浦江边的讨论 riverside");
            int[] london = SectionWithThread(userID, "forumfind", "London forum thread", "a talk about the Thames");
            // A third thread also mentions 上海 but gets AuditingStatus 20. The single result below
            // shows it is left out of the search.
            Sql("update pribenix_ForumThreads set AuditingStatus = 20 where ThreadID = " + SectionWithThread(userID, "forumfind", "上海待审核", "上海")[1]);

            ForumSearchManager manager = ForumSearchManager.Instance();
            if (Directory.Exists(manager.PhysicalIndexDirectory))
                Directory.Delete(manager.PhysicalIndexDirectory, true);
            // The directory is removed first, so the index is built fresh from the threads
            // inserted here.
            manager.InitializeIndex(manager.PhysicalIndexDirectory);

            var chinese = manager.Search(new ForumPostFullTextQuery { Keyword = "上海" });
            Assert.Equal(new[] { shanghai[1] }, chinese.Records.Select(t => t.ThreadID));
            Assert.Contains("上海", chinese.Records[0].Subject);
            // The lower-case keyword must find the thread whose body has Thames, so matching
            // ignores case.
            var english = manager.Search(new ForumPostFullTextQuery { Keyword = "thames" });
            Assert.Equal(new[] { london[1] }, english.Records.Select(t => t.ThreadID));
            // A keyword made only of a query special character must still return a result instead
            // of throwing.
            Assert.NotNull(manager.Search(new ForumPostFullTextQuery { Keyword = "?" }));
        }

        [Fact]
        public void ForumPermission_AdministratorsAll_ModeratorsEditPosts_SignedInUsersDownload_AnonymousNothing()
        {
            int moderatorID, memberID;
            NewUser("forummoder", out moderatorID);
            NewUser("forummember", out memberID);
            int sectionID = SectionWithThread(memberID, "forummember", "权限", "正文")[0];
            // The moderator row ties forummoder to this section only, so its rights are checked
            // against this section.
            Sql("insert into pribenix_ForumModerators (SectionID, UserID) values (" + sectionID + ", " + moderatorID + ")");
            ForumSection section = ForumSections.GetSection(sectionID, true);
            User admin = Users.GetUser(InstalledSite.AdminName), moderator = Users.GetUser(moderatorID, false), member = Users.GetUser(memberID, false);
            string edit = Configuration.PermissionItemKeys.Instance().EditForumPost(), download = Configuration.PermissionItemKeys.Instance().DownloadForumAttachment();

            // Administrators and the section's moderator may edit posts, and a plain member may
            // not. Any signed-in member may download, and a null user may do neither.
            Assert.True(ForumPermission.Validate(section, admin, edit));
            Assert.True(ForumPermission.Validate(section, moderator, edit));
            Assert.False(ForumPermission.Validate(section, member, edit));
            Assert.True(ForumPermission.Validate(section, member, download));
            Assert.False(ForumPermission.Validate(section, null, download));
        }
    }
}
