using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalroNia.Application;
using DalroNia.Common;
using DalroNia.LuceneSearch;
using DalroNia.News;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>
    /// News has no screens and no first-commit caller of its thread manager: its classes are driven in process,
    /// as the program joins them (event manager and module, search, tag and attachment providers on their procedures).
    /// </summary>
    [Collection("Site")]
    public class NewsTests
    {
        public NewsTests(InstalledSite site)
        {
            // Each test enters the in-process site first, so the static managers below work on the
            // installed site.
            InProcessSite.Enter();
        }

        [Fact]
        public void ModuleQueuesThread_SearchFindsIt_TagsAndAttachmentsThroughTheirProcedures()
        {
            // the module registered on the news event manager queues the changed thread for the index
            NewsEventManager.Instance().ExecuteAfterNewsThreadChangeEvents(new NewsThread { ThreadID = 9101 }, ObjectState.Create);
            // The Create event must leave exactly one queued row for thread 9101, carrying the
            // news search type code and DataAction 1.
            Assert.Equal(1, ForumTests.Scalar("select count(*) from pribenix_ItemsForIndex where ItemID = 9101 and SearchTypeCode = '" + NewsSearchTypeSettings.CODE + "' and DataAction = 1"));

            // NewsSearch finds an indexed news thread (Chinese and English keywords)
            Assert.True(PostIndexServer.Update(new List<PostSearchItem>
            {
                new PostSearchItem { ApplicationID = ApplicationIDsExtensions.News(Configuration.ApplicationIDs.Instance()), UniqueID = "117-9101", ThreadID = 9101, SectionID = 3, UserID = 1,
                    Author = "admin", Subject = "杭州新闻 hangzhou", Body = "西湖边的新闻", IsPublic = true, Tags = new[] { "新闻" } }
            }));
            // The keyword 杭州 is only part of the subject 杭州新闻, so this finds the thread only if
            // the analyzer splits the subject into words.
            Assert.Equal(new[] { 9101 }, NewsSearch.Search(new NewsThreadFullTextQuery { Keyword = "杭州" }).Records.Select(t => t.ThreadID));
            // The section filter with IncludeSectionDescendant off matches the SectionID 3 given
            // to the indexed item.
            Assert.Equal(new[] { 9101 }, NewsSearch.Search(new NewsThreadFullTextQuery { Keyword = "hangzhou", SectionID = 3, IncludeSectionDescendant = false }).Records.Select(t => t.ThreadID));

            // the tag manager lists and counts tags through the news tag procedures
            ApplicationTagDataProvider tags = NewsTagManager.Instance().DataProvider;
            int economy = tags.CreateApplicationTag(new ApplicationTag { TagName = "经济", UserID = 1, Author = "admin" });
            int sports = tags.CreateApplicationTag(new ApplicationTag { TagName = "sports", UserID = 1, Author = "admin" });
            tags.UpdateApplicationTagsOfItem(9101, new List<int> { economy, sports });
            tags.UpdateApplicationTagsOfItem(9102, new List<int> { economy });
            // With PageSize 1, TotalRecords still counts both tags while Records holds one.
            PagingDataSet<ApplicationTag> page = tags.GetApplicationTags(new ApplicationTagQuery { EnablePaging = true, PageSize = 1, PageIndex = 1 });
            Assert.Equal(2, page.TotalRecords);
            // The single record is 经济, which 9101 and 9102 both carry, so its ItemCount is 2 where
            // sports has 1.
            Assert.Equal("经济", page.Records.Single().TagName);
            Assert.Equal(2, page.Records.Single().ItemCount);
            // Ordinal order puts the ASCII "sports" before 经济, whatever order the provider
            // returns.
            Assert.Equal(new[] { "sports", "经济" }, tags.GetApplicationTagsOfItem(9101).Select(t => t.TagName).OrderBy(n => n, System.StringComparer.Ordinal));

            // the attachment provider stores and reads back
            NewsAttachmentDataProvider attachments = NewsAttachmentDataProvider.Instance();
            // AssociateID 0 keeps the attachment temporary: it is listed for user 1 and owner 3
            // until UpdateAssociateIDOfAttachment ties it to 9101.
            var attachment = new Attachment { AssociateID = 0, OwnerID = 3, UserID = 1, FileName = "a.png", FriendlyFileName = "图.png", ContentType = "image/png", ContentSize = 10 };
            attachments.CreateAttachment(attachment);
            Assert.Equal(new[] { attachment.AttachmentID }, attachments.GetTemporaryAttachmentIDsOfOwner(1, 3));
            attachments.UpdateAssociateIDOfAttachment(attachment.AttachmentID, 9101);
            Assert.Equal(new[] { attachment.AttachmentID }, attachments.GetAttachmentsByAssociateID(9101));
            Attachment read = attachments.GetAttachment(attachment.AttachmentID);
            Assert.Equal("图.png", read.FriendlyFileName);
            Assert.Equal(9101, read.AssociateID);
            // Deleting by owner returns the associate IDs of the removed attachments (here 9101),
            // after which the attachment reads back as null.
            Assert.Equal(new[] { 9101 }, attachments.DeleteAttachmentsByOwnerID(3));
            Assert.Null(attachments.GetAttachment(attachment.AttachmentID));
        }
    }
}
