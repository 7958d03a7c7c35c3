using System.IO;
using System.Linq;
using DalroNia.Common;
using DalroNia.File;
using DalroNia.LuceneSearch;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>File: a new user's file section, file formatting, file full-text search.</summary>
    [Collection("Site")]
    public class FileTests
    {
        public FileTests(InstalledSite site)
        {
        }

        [Fact]
        public void NewUser_GetsAFileSection_AndFormattingRunsBeforeAFileChanges()
        {
            new WebClient(InstalledSite.BaseUrl).Register("filer", "secret7");
            Assert.Equal("filer的文件", MessageCenterTests.Scalar("select s.SectionName from pribenix_FileSections s join pribenix_Users u on u.UserID = s.OwnerUserID where u.UserName = 'filer'"));

            InProcessSite.Enter();
            var thread = new FileThread { Subject = "a <b>bold</b>\r\nname", BodyForDataTransmission = "<p>ok</p><script>alert(1)</script>" };
            FileEventManager.Instance().ExecuteBeforeFileThreadChangeEvents(thread, ObjectState.Update);
            Assert.DoesNotContain("<b>", thread.Subject);
            Assert.DoesNotContain("script", thread.BodyForDataTransmission);
        }

        [Fact]
        public void Search_BuildsTheIndexFromTheFiles_AndFindsChineseAndEnglishKeywords()
        {
            MessageCenterTests.Scalar("delete from pribenix_FileThreads");
            MessageCenterTests.Scalar("insert into pribenix_FileThreads (OwnerUserID, Author, Subject, Body, Tags) values "
                + "(1, 'admin', '年度报告', '公司的财务数据', '报告'), (1, 'admin', 'Project plan', 'milestones and budget', 'plan'), "
                + "(1, 'admin', '会议记录', 'meeting notes about the budget', '')");
            MessageCenterTests.Scalar("insert into pribenix_FileThreads (OwnerUserID, Author, Subject, Body, AuditingStatus) values (1, 'admin', '待审核报告', 'budget', 20)");
            InProcessSite.Enter();
            FileSearchManager manager = FileSearchManager.Instance();
            if (Directory.Exists(manager.PhysicalIndexDirectory))
                Directory.Delete(manager.PhysicalIndexDirectory, true);
            manager.InitializeIndex(manager.PhysicalIndexDirectory);

            Assert.Equal(new[] { "年度报告" }, manager.Search(new FileThreadFullTextQuery { Keyword = "财务" }).Records.Select(t => t.Subject.Replace("<font color=\"#c60a00\">", "").Replace("</font>", "")));
            var budget = manager.Search(new FileThreadFullTextQuery { Keyword = "budget", SortBy = FullTextQueryFileThreadsSortBy.LastUpdatedDate });
            Assert.Equal(2, budget.TotalRecords);
            Assert.Contains("budget", budget.Records[0].Summary);
        }
    }
}
