/*
 * Checks the upgrade step that moves uploaded resources from an old database and an old file
 * layout into a per-ID directory tree. The single test rebuilds the old database from scratch and
 * seeds one row per resource type there, plus matching event rows in the site database. It lays
 * files out under Uploads/OldResources and registers both databases in the site's web.config. It
 * then runs the database upgrade page and calls ConvertHandle.ashx once per restype, checking each
 * reported tally. Finally it checks where every file landed, the width and height stored for event
 * photos, and that the old forum folder is gone.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using Xunit;

namespace DalroNia.Tests
{
    using File = System.IO.File;
    /// <summary>ConvertHandle.ashx: moves the attachments of a v3.1 site (old database oldConnection) into v3.2's storage layout.</summary>
    [Collection("Site")]
    public class ConvertHandleTests
    {
        /// <summary>
        /// Name of the throwaway old database; OldSql reaches it by swapping this name into the
        /// site connection string.
        /// </summary>
        private const string OldDatabase = "pribenix_old_test";
        /// <summary>
        /// Every seeded file gets these same bytes, and the Width and Height checks at the end
        /// depend on this content.
        /// </summary>
        private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAADCAIAAAA2iEnWAAAAC0lEQVR4nGNgwAIAABUAAapll8QAAAAASUVORK5CYII=");
        private readonly string uploads = Path.Combine(InstalledSite.Root(), "Web", "Uploads");

        public ConvertHandleTests(InstalledSite site)
        {
        }

        /// <summary>
        /// Writes Png at the given path under OldResources, creating any missing folders first.
        /// </summary>
        private void OldFile(string path)
        {
            path = Path.Combine(uploads, "OldResources", path);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Png);
        }

        /// <summary>
        /// Passes the path as the assertion message, so a failure names the file that did not
        /// arrive.
        /// </summary>
        private void Moved(string path)
        {
            Assert.True(File.Exists(Path.Combine(uploads, path)), path);
        }

        private static void OldSql(string sql)
        {
            // Replace swaps every occurrence of the site database name, so this relies on that
            // name appearing in the string only as the database.
            using (var connection = new SqlConnection(InstalledSite.ConnectionString.Replace(InstalledSite.DatabaseName, OldDatabase)))
            {
                connection.Open();
                new SqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        [Fact]
        public void EachResourceType_IsMovedIntoTheNewStorage_AndCounted()
        {
            // Dropping and recreating the old database makes every run start from empty tables.
            using (var master = new SqlConnection(InstalledSite.MasterConnectionString(InstalledSite.Password)))
            {
                master.Open();
                new SqlCommand("drop database if exists [" + OldDatabase + "]", master).ExecuteNonQuery();
                new SqlCommand("create database [" + OldDatabase + "]", master).ExecuteNonQuery();
            }
            OldSql("create table wl_GalleryPostAttachments (AttachmentID int, PostID int, SectionID int, FileName varchar(64), IsRemote tinyint(1))");
            OldSql("create table wl_GalleryPosts (PostID int, ThreadID int)");
            OldSql("create table wl_FilePostAttachments (AttachmentID int, PostID int, SectionID int, FileName varchar(64), IsRemote tinyint(1))");
            OldSql("create table wl_FilePosts (PostID int, ThreadID int)");
            OldSql("create table wl_EventPostAttachments (AttachmentID int, PostID int, EventID int, FileName varchar(64))");
            OldSql("create table wl_UserLinks (LinkID int, UserID int, ImageUrl varchar(64))");
            OldSql("create table wl_ClubLinks (LinkID int, ClubID int, ImageUrl varchar(64))");
            OldSql("create table wl_SiteLinks (LinkID int, ImageUrl varchar(64))");
            // Gallery attachment 1 belongs to post 11, which belongs to thread 21. The new path is
            // keyed by the thread, so the file must end up under Gallery/000/000/000/021.
            OldSql("insert into wl_GalleryPostAttachments values (1, 11, 7, 'p.png', 0); insert into wl_GalleryPosts values (11, 21)");
            OldSql("insert into wl_FilePostAttachments values (1, 12, 8, 'd.png', 0); insert into wl_FilePosts values (12, 22)");
            OldSql("insert into wl_EventPostAttachments values (51, 41, 31, 'e.png')");
            OldSql("insert into wl_UserLinks values (1, 81, 'link_u.png'); insert into wl_SiteLinks values (1, 'link_s.png')");
            // The event tables are created in the site database only if they are absent. Event 31
            // and photo 51 give the event conversion rows to update.
            MessageCenterTests.Scalar("create table if not exists pribenix_EventThreads (EventID int primary key, FeaturedPhotoID int not null default 0)");
            MessageCenterTests.Scalar("create table if not exists pribenix_EventPhotos (AttachmentID int auto_increment primary key, EventID int, FriendlyFileName varchar(256), FileName varchar(256), ContentType varchar(64), UserHostAddress varchar(64))");
            MessageCenterTests.Scalar("insert into pribenix_EventThreads (EventID) values (31); insert into pribenix_EventPhotos (AttachmentID, EventID, FileName) values (51, 31, 'e.png')");

            // Clears output left by earlier runs, so each Moved check below can pass only through
            // this run.
            if (Directory.Exists(uploads))
                foreach (string dir in new[] { "OldResources", "ForumAttachments", "Gallery", "File", "Event", "LinkImages/User", "LinkImages/Site", "Avatars", "Club" })
                    if (Directory.Exists(Path.Combine(uploads, dir)))
                        Directory.Delete(Path.Combine(uploads, dir), true);
            // Old and new paths pair up by ID. Forum file 322301 becomes
            // ForumAttachments/000/000/322/301, the ID padded to twelve digits and cut into groups
            // of three. link_u.png with UserID 81 becomes LinkImages/User/000/000/081/u.png, with
            // the link_ prefix dropped.
            OldFile("Forum/50/322301/f.png");
            OldFile("Photo/Storage/7/11.p.png.attachment");
            OldFile("File/8/12/d.png");
            OldFile("Event/31.logo.l.png");
            OldFile("Event/31.41.e.png");
            OldFile("Link/link_u.png");
            OldFile("Link/link_s.png");
            OldFile("Avatar/original/61.jpg");
            OldFile("Club/original_customizedphoto_71.jpg");

            // Appends oldConnection, pointing at the old database, and SiteSqlServer, pointing at
            // the site database, to the connectionStrings section of the site's web.config.
            string webConfigPath = Path.Combine(InstalledSite.Root(), "Web", "web.config");
            var webConfig = new XmlDocument();
            webConfig.Load(webConfigPath);
            XmlNode strings = webConfig.SelectSingleNode("configuration/connectionStrings");
            foreach (var name in new[] { "oldConnection", "SiteSqlServer" })
            {
                XmlElement add = webConfig.CreateElement("add");
                add.SetAttribute("name", name);
                add.SetAttribute("connectionString", name == "SiteSqlServer" ? InstalledSite.ConnectionString : InstalledSite.ConnectionString.Replace(InstalledSite.DatabaseName, OldDatabase));
                strings.AppendChild(add);
            }
            webConfig.Save(webConfigPath);

            var admin = new WebClient(InstalledSite.BaseUrl);
            // The upgrade page is posted back before any conversion call.
            admin.Get("Upgrade/upgradeDatabase.aspx");
            admin.PostBack("UpgradeButton");
            // Each type must report a tally meaning total 1, done 1, failed 0. Link reports 2
            // because the user link and the site link are counted together.
            foreach (var type in new[] { "forum", "photo", "file", "eventlogo", "eventphoto", "avatar", "club" })
                Assert.Contains("总共1个,完成1个,失败0个", admin.Get("ConvertHandle.ashx?restype=" + type));
            Assert.Contains("总共2个,完成2个,失败0个", admin.Get("ConvertHandle.ashx?restype=link"));
            // With no blog data seeded, the blog call reports that blog attachment conversion is
            // not complete.
            Assert.Contains("博客附件转换没有完成", admin.Get("ConvertHandle.ashx?restype=blog"));

            Moved("ForumAttachments/000/000/322/301/f.png");
            Moved("Gallery/000/000/000/021/p.png");
            Moved("File/000/000/000/022/d.png");
            Moved("Event/000/000/000/031/l.png");
            Moved("Event/000/000/000/031/e.png");
            Moved("LinkImages/User/000/000/081/u.png");
            Moved("LinkImages/Site/000/000/000/s.png");
            // Avatar 61.jpg from the original folder is renamed 61.jpg-original.jpg under the
            // nine-digit path 000/000/061; club photo 71 follows the same pattern.
            Moved("Avatars/000/000/061/61.jpg-original.jpg");
            Moved("Club/000/000/071/71.jpg-original.jpg");
            // The event logo l.png must become an EventPhotos row that event 31 points to as its
            // featured photo, with Width 2 and Height 3.
            Assert.Equal(1, (int)MessageCenterTests.Scalar("select count(*) from pribenix_EventThreads t join pribenix_EventPhotos p on p.AttachmentID = t.FeaturedPhotoID where t.EventID = 31 and p.FileName = 'l.png' and p.Width = 2 and p.Height = 3"));
            Assert.Equal(1, (int)MessageCenterTests.Scalar("select count(*) from pribenix_EventPhotos where AttachmentID = 51 and Width = 2 and Height = 3"));
            // After conversion the old forum folder must no longer exist.
            Assert.False(Directory.Exists(Path.Combine(uploads, "OldResources", "Forum")));
        }
    }
}
