/*
 * Drives the event back office at Manage/ManageEvent.aspx as the admin. Rows are seeded straight
 * into the site database, controller actions are called by GET or form POST, and each step is
 * checked in the returned HTML, the JSON counts or the database. The one test runs in sequence. It
 * first covers events (list, search, audit, delete), then one event's photos, photo comments and
 * posts. Later steps depend on IDs and rows left by earlier ones.
 */
using System.Collections.Generic;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>Event: the back office (ManageEventController), photo upload, the event modules.</summary>
    [Collection("Site")]
    public class EventTests
    {
        /// <summary>
        /// Prefix of every action URL; the action name is appended after the slash.
        /// </summary>
        private const string Path = "Manage/ManageEvent.aspx/";

        public EventTests(InstalledSite site)
        {
        }

        /// <summary>
        /// Runs a statement through MessageCenterTests.Scalar. Callers cast the returned value or
        /// call ToString on it.
        /// </summary>
        private static object Sql(string sql)
        {
            return MessageCenterTests.Scalar(sql);
        }

        /// <summary>
        /// Inserts an event by user 1 with the given auditing status. Returns its ID as a string
        /// ready for concatenation, read back as the largest EventID.
        /// </summary>
        private static string NewEvent(string name, int auditingStatus)
        {
            Sql("insert into pribenix_EventThreads (EventName, UserID, Author, AuditingStatus) values ('" + name + "', 1, 'admin', " + auditingStatus + ")");
            return Sql("select max(EventID) from pribenix_EventThreads").ToString();
        }

        [Fact]
        public void Admin_ListsSearchesAuditsAndDeletesEvents_PhotosCommentsAndPosts()
        {
            // All three start at status 20, the state the WaitingAuditing filter below lists.
            string first = NewEvent("春游活动", 20), second = NewEvent("秋游活动", 20), third = NewEvent("读书会", 20);
            var admin = MessageCenterTests.Admin();
            string list = admin.Get(Path + "ManageEvents");
            Assert.Contains("春游活动", list);
            Assert.Contains("读书会", list);
            // The name keyword 游 appears in both outings (spring and autumn) but not in 读书会, so
            // the search must keep the autumn outing and drop the reading club.
            admin.Post(Path + "SearchEvents?auditingStatusForDisplay=WaitingAuditing", new Dictionary<string, string> { { "EventName", "游" }, { "UserID", "1" }, { "SortBy", "0" }, { "SortOrder", "0" } });
            Assert.Contains("秋游活动", admin.Html);
            Assert.DoesNotContain("读书会", admin.Html);

            // Checkbox values are comma-joined IDs. Passing leaves the status at 40, as the next
            // check shows, and rejecting below leaves 10.
            admin.Post(Path + "SetEventAuditingStatus?isPass=true", new Dictionary<string, string> { { "ManageEventsCheckBoxGroup", first + "," + second } });
            Assert.Contains("批量审核活动操作成功", admin.Html);
            Assert.Equal(40, (int)Sql("select AuditingStatus from pribenix_EventThreads where EventID = " + second));
            admin.Post(Path + "SetEventAuditingStatus?isPass=false", new Dictionary<string, string> { { "ManageEventsCheckBoxGroup", third } });
            Assert.Equal(10, (int)Sql("select AuditingStatus from pribenix_EventThreads where EventID = " + third));
            // Two events go through the batch action and the third through the single-ID action,
            // so both delete routes are covered.
            admin.Post(Path + "DeleteEvents", new Dictionary<string, string> { { "ManageEventsCheckBoxGroup", first + "," + second } });
            admin.Get(Path + "DeleteEvent?eventID=" + third);
            Assert.Equal(0, (int)Sql("select count(*) from pribenix_EventThreads where EventID in (" + first + "," + second + "," + third + ")"));
            Assert.Contains("管理活动类别", admin.Get(Path + "ManageEventCategories"));

            string eventID = NewEvent("摄影活动", 40);
            // Two waiting photos, two waiting comments on the first photo and two waiting posts
            // feed the counts check below, which expects 2 for each.
            Sql("insert into pribenix_EventPhotos (EventID, UserID, Author, FriendlyFileName, AuditingStatus) values (" + eventID + ", 1, 'admin', 'sunrise.jpg', 20), (" + eventID + ", 1, 'admin', 'sunset.jpg', 20)");
            string photo = Sql("select min(AttachmentID) from pribenix_EventPhotos where EventID = " + eventID).ToString();
            Sql("insert into pribenix_EventPhotoComments (AttachmentID, UserID, Author, Body, AuditingStatus) values (" + photo + ", 1, 'admin', '拍得真好', 20), (" + photo + ", 1, 'admin', '光线不错', 20)");
            Sql("insert into pribenix_EventPosts (EventID, UserID, Author, Body, AuditingStatus) values (" + eventID + ", 1, 'admin', '我要报名', 20), (" + eventID + ", 1, 'admin', '几点集合', 20)");

            // The JSON holds name/value pairs whose names are the labels for event photos and
            // event messages waiting for audit.
            string counts = admin.Get(Path + "GetManageableCounts");
            Assert.Contains("\"Name\":\"待审核活动照片\",\"Value\":2", counts);
            Assert.Contains("\"Name\":\"待审核活动留言\",\"Value\":2", counts);

            // The keyword sunset matches only one of the two file names.
            admin.Post(Path + "SearchEventPhotos?auditingStatusForDisplay=WaitingAuditing", new Dictionary<string, string> { { "subjectKeywords", "sunset" }, { "userID", "1" } });
            Assert.Contains("sunset.jpg", admin.Html);
            Assert.DoesNotContain("sunrise.jpg", admin.Html);
            admin.Post(Path + "UpdateEventPhotoAuditingStatuses?auditingStatus=Passed", new Dictionary<string, string> { { "CheckBoxGroup", photo } });
            Assert.Equal(40, (int)Sql("select AuditingStatus from pribenix_EventPhotos where AttachmentID = " + photo));

            Assert.Contains("光线不错", admin.Get(Path + "ManageEventPhotosComments"));
            string comment = Sql("select min(CommentID) from pribenix_EventPhotoComments where AttachmentID = " + photo).ToString();
            admin.Post(Path + "SetEventPhotoCommentsAuditingStatus?isPass=true", new Dictionary<string, string> { { "CheckBoxGroup", comment } });
            Assert.Equal(40, (int)Sql("select AuditingStatus from pribenix_EventPhotoComments where CommentID = " + comment));
            // One of the two comments is deleted, so exactly one must remain on the photo.
            admin.Get(Path + "DeleteEventPhotoComment?commentID=" + comment);
            Assert.Equal(1, (int)Sql("select count(*) from pribenix_EventPhotoComments where AttachmentID = " + photo));

            // The keyword 集合 occurs in 几点集合 only, not in 我要报名.
            admin.Post(Path + "SearchEventPosts?auditingStatusForDisplay=WaitingAuditing", new Dictionary<string, string> { { "bodyKeywords", "集合" } });
            Assert.Contains("几点集合", admin.Html);
            Assert.DoesNotContain("我要报名", admin.Html);
            string post = Sql("select min(PostID) from pribenix_EventPosts where EventID = " + eventID).ToString();
            admin.Post(Path + "UpdateEventPostAuditingStatuses?auditingStatus=Passed", new Dictionary<string, string> { { "CheckBoxGroup", post } });
            Assert.Equal(40, (int)Sql("select AuditingStatus from pribenix_EventPosts where PostID = " + post));
            // Batch deletion removes the lowest-ID post, so the largest remaining PostID is the
            // other one, which the single-ID delete removes. Comments and photos are cleared the
            // same way.
            admin.Post(Path + "DeleteEventPosts", new Dictionary<string, string> { { "CheckBoxGroup", post } });
            admin.Get(Path + "DeleteEventPost?postID=" + Sql("select max(PostID) from pribenix_EventPosts where EventID = " + eventID));
            admin.Post(Path + "DeleteEventPhotoComments", new Dictionary<string, string> { { "CheckBoxGroup", Sql("select max(CommentID) from pribenix_EventPhotoComments").ToString() } });
            admin.Post(Path + "DeleteEventPhotos", new Dictionary<string, string> { { "CheckBoxGroup", photo } });
            admin.Get(Path + "DeleteEventPhoto?attachmentID=" + Sql("select max(AttachmentID) from pribenix_EventPhotos where EventID = " + eventID));
            // Sums the three counts in one query, so it passes only when all posts, photo comments
            // and photos of the event are gone.
            Assert.Equal(0, (int)Sql("select (select count(*) from pribenix_EventPosts where EventID = " + eventID + ") + (select count(*) from pribenix_EventPhotoComments where AttachmentID = " + photo + ") + (select count(*) from pribenix_EventPhotos where EventID = " + eventID + ")"));
        }
    }
}
