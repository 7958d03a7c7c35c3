/*
 * Puts a temporary attachment in place by hand, as a database row plus a file at the path the
 * handler reads. It then fetches the attachment through the handler and checks that an unknown id
 * gets 404.
 */
using System;
using System.IO;
using System.Net;
using Xunit;

namespace DalroNia.Tests
{
    using File = System.IO.File;
    /// <summary>~/Services/TempAttachment.ashx streams a temporary attachment stored under Uploads/TemporaryAttachments.</summary>
    [Collection("Site")]
    public class TemporaryAttachmentTests
    {
        public TemporaryAttachmentTests(InstalledSite site)
        {
        }

        [Fact]
        public void Handler_StreamsTheFileWithItsContentType_AndAnswers404ForAnUnknownID()
        {
            Guid id = Guid.NewGuid();
            int userID = (int)ClubDomainTests.Sql("select UserID from pribenix_Users where UserName = 'admin'");
            ClubDomainTests.Sql(string.Format("insert into pribenix_TemporaryAttachments (AttachmentID, UserID, ApplicationID, SectionID, FileName, FriendlyFileName, ContentType, ContentSize) values ('{0}', {1}, 1, 0, 'note.txt', 'note.txt', 'text/plain', 5)", id, userID));
            // The user id is padded to nine digits and split into three 3-digit folders; id 1
            // gives 000/000/001.
            string uid = userID.ToString().PadLeft(9, '0');
            string directory = Path.Combine(InstalledSite.WebRoot, "Uploads", "TemporaryAttachments", uid.Substring(0, 3), uid.Substring(3, 3), uid.Substring(6, 3));
            Directory.CreateDirectory(directory);
            // The file is named by the attachment id and the file name, and its five bytes match
            // ContentSize.
            File.WriteAllText(Path.Combine(directory, id + "-note.txt"), "hello");

            var browser = new WebClient(InstalledSite.BaseUrl);
            browser.Get("Services/TempAttachment.ashx?AttachmentID=" + id);
            Assert.Equal(HttpStatusCode.OK, browser.Status);
            Assert.StartsWith("text/plain", browser.ContentType);
            Assert.Equal("hello", browser.Html);

            // A fresh Guid has no row, so the handler answers NotFound.
            browser.Get("Services/TempAttachment.ashx?AttachmentID=" + Guid.NewGuid());
            Assert.Equal(HttpStatusCode.NotFound, browser.Status);
        }
    }
}
