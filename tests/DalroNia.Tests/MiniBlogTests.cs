/*
 * Drives the mini-blog over HTTP against the site that the shared Site fixture installed, and
 * checks results both in the returned HTML and directly in the database. Two users register and
 * sign in, a friendship row is inserted by SQL, the owner posts a thread and the friend comments
 * on it. The admin then moderates and deletes a comment and changes the thread's status, and the
 * owner deletes the thread. Later steps use ids scraped from earlier pages, so the steps must run
 * in this order.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>The mini-blog at ~/u/{name}/MiniBlog and its back office at ~/Manage/ManageMiniBlog.aspx.</summary>
    [Collection("Site")]
    public class MiniBlogTests
    {
        /// <summary>
        /// MessageType value that the test counts when checking that the owner received a message
        /// about the friend's comment.
        /// </summary>
        private const int NotificationType = 3;

        /// <summary>
        /// xUnit passes in the site shared by the Site collection. The test reads it only through
        /// InstalledSite's static members.
        /// </summary>
        public MiniBlogTests(InstalledSite site)
        {
        }

        /// <summary>
        /// Each call opens its own connection and converts the first column of the first row to an
        /// int. A DBNull result would make the conversion throw, so the queries below use count(*)
        /// or coalesce.
        /// </summary>
        private static int Scalar(string sql)
        {
            using (var connection = new SqlConnection(InstalledSite.ConnectionString))
            {
                connection.Open();
                return System.Convert.ToInt32(new SqlCommand(sql, connection).ExecuteScalar());
            }
        }

        [Fact]
        public void Users_PostListCommentAndDelete_ModulesRecord_AdminModerates()
        {
            var owner = new WebClient(InstalledSite.BaseUrl);
            owner.Register("mbowner", "secret4");
            owner.SignIn("User/login.aspx", "mbowner", "secret4");
            var friend = new WebClient(InstalledSite.BaseUrl);
            friend.Register("mbfriend", "secret5");
            friend.SignIn("User/login.aspx", "mbfriend", "secret5");
            int ownerID = Scalar("select UserID from pribenix_Users where UserName = 'mbowner'");
            int friendID = Scalar("select UserID from pribenix_Users where UserName = 'mbfriend'");
            // Adds a row with the friend as UserID and the owner as FriendUserID. The friend's
            // ListMiniBlogThreadsOfFriends page is expected to show the owner's thread because of
            // this row.
            Scalar("insert into pribenix_Friends (UserID, FriendUserID) values (" + friendID + ", " + ownerID + "); select 0");

            string list = "/u/mbowner/MiniBlog/ListMyMiniBlogThreads";
            // After the post the client should land on returnUrl, and the body should come back
            // HTML-encoded, with & shown as &amp;.
            owner.Post("u/mbowner/MiniBlog/CreateMiniBlogThread?ownerUserID=" + ownerID + "&returnUrl=" + list, new Dictionary<string, string> { { "miniBlogBody", "今天 sunny & fine" } });
            Assert.Equal(list, owner.Url.AbsolutePath);
            Assert.Contains("今天 sunny &amp; fine", owner.Html);
            // The thread id is read from the id="thread-N" markup. Every later check depends on
            // it.
            int threadID = int.Parse(Regex.Match(owner.Html, "id=\"thread-(\\d+)\"").Groups[1].Value);
            Assert.Contains("今天", friend.Get("u/mbfriend/MiniBlog/ListMiniBlogThreadsOfFriends"));
            Assert.Equal(1, Scalar("select count(*) from pribenix_UserActivities where RelativeItemID = " + threadID));
            Assert.Equal(2, Scalar("select coalesce(sum(Points), 0) from pribenix_UserPointRecords where UserID = " + ownerID + " and PointCategory = 1"));

            string comments = friend.Post("u/mbowner/MiniBlog/CreateMiniBlogComment?threadID=" + threadID, new Dictionary<string, string> { { "miniBlogCommentBody", "nice 不错" } });
            int commentID = int.Parse(Regex.Match(comments, "id=\"comment-(\\d+)\"").Groups[1].Value);
            // The count endpoint returns the bare number as its whole body.
            Assert.Equal("1", owner.Get("u/mbowner/MiniBlog/miniBlogThreadCommentCount?threadID=" + threadID));
            Assert.Equal(1, Scalar("select count(*) from pribenix_UserPointRecords where UserID = " + friendID + " and Description like '评论迷你博客%'"));
            Assert.Equal(1, Scalar("select count(*) from pribenix_PrivateMessages where ReceiverUserID = " + ownerID + " and MessageType = " + NotificationType));
            Assert.DoesNotContain("nice 不错", friend.Get("u/mbowner/MiniBlog/DeleteMiniBlogComment?threadID=" + threadID + "&commentID=" + commentID));

            var admin = new WebClient(InstalledSite.BaseUrl);
            admin.Post("Manage/Manage.aspx/ManageLogin", new Dictionary<string, string> { { "userName", InstalledSite.AdminName }, { "password", InstalledSite.AdminPassword }, { "returnUrl", "/Manage/Default.aspx" } });
            Assert.Contains("今天", admin.Get("Manage/ManageMiniBlog.aspx/MiniBlogThreads"));
            // The second comment's id is kept as a string because it is sent as the CheckBoxGroup
            // form value.
            string againID = Regex.Match(friend.Post("u/mbowner/MiniBlog/CreateMiniBlogComment?threadID=" + threadID, new Dictionary<string, string> { { "miniBlogCommentBody", "again 再评" } }), "id=\"comment-(\\d+)\"").Groups[1].Value;
            const string Comments = "Manage/ManageMiniBlog.aspx/MiniBlogComments";
            // An unmoderated comment appears both in the list filtered by status=Success and in
            // the unfiltered list.
            Assert.Contains("again 再评", admin.Get(Comments + "?status=Success"));
            Assert.Contains("again 再评", admin.Get(Comments));
            admin.Post("Manage/ManageMiniBlog.aspx/UpdateThreadorCommentStatus?returnUrl=/" + Comments + "&ActionCate=Comments", new Dictionary<string, string> { { "CheckBoxGroup", againID }, { "auditingStatus", "Fail" } });
            // Once marked Fail, the comment leaves the Success list. Deleting it then removes it
            // from the unfiltered list as well.
            Assert.DoesNotContain("again 再评", admin.Get(Comments + "?status=Success"));
            admin.Post("Manage/ManageMiniBlog.aspx/DeleteBlogThreadsOrComments?returnUrl=/" + Comments + "&DelCate=Comments", new Dictionary<string, string> { { "CheckBoxGroup", againID } });
            Assert.DoesNotContain("again 再评", admin.Get(Comments));
            admin.Post("Manage/ManageMiniBlog.aspx/UpdateThreadorCommentStatus?returnUrl=/Manage/ManageMiniBlog.aspx/MiniBlogThreads&ActionCate=Threads", new Dictionary<string, string> { { "CheckBoxGroup", threadID.ToString() }, { "auditingStatus", "Pending" } });
            // The test expects Pending to be stored as 20 in AuditingStatus.
            Assert.Equal(20, Scalar("select AuditingStatus from pribenix_MiniBlogThreads where ThreadID = " + threadID));

            // The owner's delete call answers with the plain text ok, and the thread's row should
            // then be gone.
            Assert.Equal("ok", owner.Get("u/mbowner/MiniBlog/DeleteMiniBlogThread?threadID=" + threadID));
            Assert.Equal(0, Scalar("select count(*) from pribenix_MiniBlogThreads where ThreadID = " + threadID));
        }
    }
}
