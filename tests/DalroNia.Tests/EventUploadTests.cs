/*
 * Drives the event photo upload handler inside the test process, and checks event modules and
 * upload permissions against the shared installed site. Upload builds a multipart request through
 * UploadRequest. It wraps that request in an HttpContext, makes the context current and runs the
 * handler on it synchronously, so each test reads the status code straight from the returned
 * context. Test rows are made with SQL through Sql and users are registered over HTTP. Later
 * assertions query the same tables, so each step in a test depends on the rows that earlier steps
 * inserted.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Hosting;
using DalroNia.Application;
using DalroNia.Club;
using DalroNia.Common;
using DalroNia.Event;
using DalroNia.Event.Handlers;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>
    /// UploadEventPhotosHandler. The user token it reads is encrypted with the site's machine key, which only the
    /// site's own process holds, so the handler runs in the test process (InProcessSite) on a posted multipart request.
    /// </summary>
    [Collection("Site")]
    public class EventUploadTests
    {
        /// <summary>
        /// Taking the InstalledSite fixture ties the class to the Site collection, so xUnit shares
        /// one installed site with the other classes there and does not run them in parallel with
        /// this one. The fixture itself is not kept.
        /// </summary>
        public EventUploadTests(InstalledSite site)
        {
        }

        /// <summary>
        /// Every SQL step in this class goes through MessageCenterTests.Scalar. Callers treat its
        /// result as the first value a select returns and call ToString or cast it.
        /// </summary>
        private static object Sql(string sql)
        {
            return MessageCenterTests.Scalar(sql);
        }

        /// <summary>A multipart POST to the handler, as the upload control sends it.</summary>
        private class UploadRequest : SimpleWorkerRequest
        {
            /// <summary>
            /// Must match the boundary named in the Content-Type header below, or the multipart
            /// parser could not split the body into parts.
            /// </summary>
            private const string Boundary = "----pribenix12";
            /// <summary>
            /// The whole request body, built once in the constructor. The header and body overrides
            /// read this array instead of a stream.
            /// </summary>
            private readonly byte[] body;

            public UploadRequest(Dictionary<string, string> fields, string fileName, byte[] content, TextWriter output)
                : base("Services/Event/UploadEventPhotos.ashx", string.Empty, output)
            {
                // Layout: one part per form field in the dictionary's enumeration order, then the
                // file part under the name Filedata, then the closing delimiter. For a field
                // associateID with value 5, the part is the delimiter line, the
                // Content-Disposition line naming associateID, an empty line, then 5.
                var stream = new MemoryStream();
                foreach (var field in fields)
                    Write(stream, "--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + field.Key + "\"\r\n\r\n" + field.Value + "\r\n");
                Write(stream, "--" + Boundary + "\r\nContent-Disposition: form-data; name=\"Filedata\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                stream.Write(content, 0, content.Length);
                // The leading CRLF ends the file content, and the two trailing dashes mark the
                // last part.
                Write(stream, "\r\n--" + Boundary + "--\r\n");
                body = stream.ToArray();
            }

            private static void Write(Stream stream, string text)
            {
                // Every text piece, including field values and the file name, is encoded as UTF-8
                // bytes before it is appended.
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                stream.Write(bytes, 0, bytes.Length);
            }

            public override string GetHttpVerbName() { return "POST"; }
            /// <summary>
            /// Because the whole body is reported as preloaded, ASP.NET takes it from
            /// GetPreloadedEntityBody, and ReadEntityBody returning 0 means no further bytes
            /// remain.
            /// </summary>
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

            /// <summary>
            /// Supplies the two headers the multipart parser needs. Content-Length is the byte
            /// count of the built body, not the character count of its text. Every other header
            /// falls back to the base request.
            /// </summary>
            public override string GetKnownRequestHeader(int index)
            {
                if (index == HeaderContentType)
                    return "multipart/form-data; boundary=" + Boundary;
                if (index == HeaderContentLength)
                    return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }
        }

        /// <summary>
        /// Runs one upload by userID to event eventID and returns the context. A test passes "0" to
        /// upload before the event exists.
        /// </summary>
        private static HttpContext Upload(string userID, string eventID, string fileName)
        {
            // Enter runs first so the token is encrypted and the handler runs against the site's
            // setup, both inside this one process.
            InProcessSite.Enter();
            var fields = new Dictionary<string, string> { { "currentUserID", EncryptManager.EncryptTokenForInviteFriend(userID) }, { "associateID", eventID } };
            // The same bytes are sent whatever file name is given, so uploads in a test differ
            // only in the name and its extension.
            byte[] png = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
            // The response text goes to a StringWriter that is never read. Only the status code on
            // the returned context is checked.
            var context = new HttpContext(new UploadRequest(fields, fileName, png, new StringWriter()));
            // Made current so that any code reading HttpContext.Current during ProcessRequest sees
            // this request.
            HttpContext.Current = context;
            new UploadEventPhotosHandler().ProcessRequest(context);
            return context;
        }

        [Fact]
        public void Member_UploadsEventPhotos_ExtensionAndMembershipChecked()
        {
            // Both users register through the site over HTTP, but only hiker is added to the
            // event's members. That is the difference the uploads below test.
            new WebClient(InstalledSite.BaseUrl).Register("hiker", "secret8");
            new WebClient(InstalledSite.BaseUrl).Register("stranger", "secret9");
            string hiker = Sql("select UserID from pribenix_Users where UserName = 'hiker'").ToString();
            string stranger = Sql("select UserID from pribenix_Users where UserName = 'stranger'").ToString();
            // The event belongs to user 1 with author admin, so neither uploader is its owner.
            Sql("insert into pribenix_EventThreads (EventName, UserID, Author) values ('登山', 1, 'admin')");
            string eventID = Sql("select max(EventID) from pribenix_EventThreads").ToString();
            Sql("insert into pribenix_EventMembers (EventID, UserID) values (" + eventID + ", " + hiker + ")");

            Assert.Equal(200, Upload(hiker, eventID, "summit.png").Response.StatusCode);
            // The result is not asserted here. The group_concat check below shows that no row was
            // stored for this file.
            Upload(hiker, eventID, "virus.exe");
            // The stranger holds a valid token but is not a member, and the handler answers 404.
            Assert.Equal(404, Upload(stranger, eventID, "intruder.png").Response.StatusCode);

            // A group_concat equal to exactly summit.png proves there is one photo row for the
            // event: the exe and the stranger's upload were both refused.
            Assert.Equal("summit.png", Sql("select group_concat(FriendlyFileName) from pribenix_EventPhotos where EventID = " + eventID));
            // The file lands somewhere below Uploads/Event, so the search is recursive and only
            // checks that at least one png exists.
            Assert.True(Directory.GetFiles(Path.Combine(InProcessSite.WebRoot, "Uploads", "Event"), "*.png", SearchOption.AllDirectories).Length > 0);
            Assert.Contains("summit.png", MessageCenterTests.Admin().Get("Manage/ManageEvent.aspx/ManageEventPhotos?auditingStatusForDisplay=All"));
        }

        [Fact]
        public void EventModules_FormatBeforeAChange_JoinTemporaryPhotos_InstallForNewUsers_MoveOnMerge_DeleteWithTheClub()
        {
            new WebClient(InstalledSite.BaseUrl).Register("planner", "secret10");
            string planner = Sql("select UserID from pribenix_Users where UserName = 'planner'").ToString();
            // Registration alone must add exactly one settings row for application 116 for the new
            // user.
            Assert.Equal(1, (int)Sql("select count(*) from pribenix_UserApplicationSettings where ApplicationID = 116 and UserID = " + planner));

            InProcessSite.Enter();
            var thread = new EventThread { EventName = "<b>野餐</b>\r\n", Location = "公园", PayDescription = "AA", BodyForDataTransmission = "<p>带水</p><script>x()</script>" };
            // The before-change handlers rewrite the thread object in place, with no database row
            // involved: markup is stripped from the name and script is removed from the body.
            EventEventManager.Instance().ExecuteBeforEventChangeEvents(thread, ObjectState.Update);
            Assert.DoesNotContain("<b>", thread.EventName);
            Assert.DoesNotContain("script", thread.BodyForDataTransmission);

            // Uploaded with event ID 0 before any event exists, so the photo is stored without an
            // event.
            Upload(planner, "0", "before.png");
            Sql("insert into pribenix_EventThreads (EventName, UserID, Author, ClubID, SiteCategoryID) values ('野餐', " + planner + ", 'planner', 77, 0)");
            string eventID = Sql("select max(EventID) from pribenix_EventThreads").ToString();
            Sql("insert into pribenix_ClubMembers (ClubID, UserID, MemberRole) values (77, " + planner + ", 1)");
            // Raising after-change Create on the event read back from the database joins planner's
            // unattached photo to it, as the next assertion shows.
            EventEventManager.Instance().ExecuteAfterEventChangeEvents(EventThreads.GetEvent(int.Parse(eventID), true), ObjectState.Create);
            Assert.Equal("before.png", Sql("select group_concat(FriendlyFileName) from pribenix_EventPhotos where EventID = " + eventID));
            // activities after the change: the planner's own, and the club's sent to its members
            Assert.Equal(1, (int)Sql("select count(*) from pribenix_UserActivities where ActivityItemID = 116001 and LeadingActorUserID = " + planner + " and RelativeItemID = " + eventID));
            // The club activity must reach planner through the members table, because planner was
            // inserted as a member of club 77 just above.
            Assert.Equal(1, (int)Sql("select count(*) from pribenix_ClubActivities A join pribenix_ClubActivitiesOfMembers M on M.ActivityID = A.ActivityID where A.ClubID = 77 and A.RelativeItemID = " + eventID + " and M.UserID = " + planner));

            // Both categories are inserted in one statement. Computing to as from + 1 relies on
            // the second row receiving the next auto-increment ID.
            Sql("insert into pribenix_SiteCategories (ApplicationID, CategoryName) values (116, '户外'), (116, '运动')");
            int from = (int)Sql("select CategoryID from pribenix_SiteCategories where CategoryName = '户外'"), to = from + 1;
            Sql("update pribenix_EventThreads set SiteCategoryID = " + from + " where EventID = " + eventID);
            // Merging category from into to must move the event to category to.
            SiteCategories.Instance(116).Merge(from, to);
            Assert.Equal(to, (int)Sql("select SiteCategoryID from pribenix_EventThreads where EventID = " + eventID));

            // Deleting club 77 must remove its events and those events' photos. The single query
            // adds both counts, so 0 means both are empty.
            ClubEventManager.Instance().ExecuteBeforeClubChange(new Club.Club { ClubID = 77 }, ObjectState.Delete);
            Assert.Equal(0, (int)Sql("select (select count(*) from pribenix_EventThreads where ClubID = 77) + (select count(*) from pribenix_EventPhotos where EventID = " + eventID + ")"));
        }

        [Fact]
        public void UploadPermission_MembersOnlyWhenTheEventAllows_ManagersOwnerAndAdministratorsAlways()
        {
            new WebClient(InstalledSite.BaseUrl).Register("rower", "secret13");
            new WebClient(InstalledSite.BaseUrl).Register("captain", "secret14");
            string rower = Sql("select UserID from pribenix_Users where UserName = 'rower'").ToString();
            string captain = Sql("select UserID from pribenix_Users where UserName = 'captain'").ToString();
            // AllowMemberUploadPhoto 0 turns member uploads off, and captain owns the event
            // through UserID.
            Sql("insert into pribenix_EventThreads (EventName, UserID, Author, AllowMemberUploadPhoto, IsPublic) values ('划船', " + captain + ", 'captain', 0, 0)");
            int eventID = (int)Sql("select max(EventID) from pribenix_EventThreads");
            Sql("insert into pribenix_EventMembers (EventID, UserID) values (" + eventID + ", " + rower + ")");

            InProcessSite.Enter();
            string upload = DalroNia.Configuration.PermissionItemKeys.Instance().UploadEventPhoto();
            EventThread thread = EventThreads.GetEvent(eventID, true);
            // rower is a plain member, so it is refused while member uploads are off. The owner
            // and the administrator pass, and a null user is refused rather than causing an error.
            Assert.False(EventPermission.Validate(thread, Users.GetUser(int.Parse(rower), false), upload));
            Assert.True(EventPermission.Validate(thread, Users.GetUser(int.Parse(captain), false), upload));
            Assert.True(EventPermission.Validate(thread, Users.GetUser(InstalledSite.AdminName), upload));
            Assert.False(EventPermission.Validate(thread, null, upload));

            // The update marks every member of this event as a manager, and rower is the only
            // member. A manager then passes even with member uploads off.
            Sql("update pribenix_EventMembers set IsManager = 1 where EventID = " + eventID);
            Assert.True(EventPermission.Validate(EventThreads.GetEvent(eventID, true), Users.GetUser(int.Parse(rower), false), upload));
        }
    }
}
