/*
 * Checks the file modules against the shared installed site: the section a new user receives, the
 * formatting handlers that run before a file thread changes, the full-text index built from file
 * rows, and the club file pages with removal of recommendations. Rows are written with SQL through
 * MessageCenterTests.Scalar. Pages are read and posted with signed-in WebClient sessions. The
 * search test rebuilds the index from scratch, so its results depend only on the rows it inserts.
 */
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
        /// <summary>
        /// The fixture parameter places the class in the Site collection with its shared site. The
        /// fixture is not stored.
        /// </summary>
        public FileTests(InstalledSite site)
        {
        }

        [Fact]
        public void NewUser_GetsAFileSection_AndFormattingRunsBeforeAFileChanges()
        {
            new WebClient(InstalledSite.BaseUrl).Register("filer", "secret7");
            // Registration must create a file section owned by the new user, named with the user
            // name followed by a fixed suffix.
            Assert.Equal("filer的文件", MessageCenterTests.Scalar("select s.SectionName from pribenix_FileSections s join pribenix_Users u on u.UserID = s.OwnerUserID where u.UserName = 'filer'"));

            InProcessSite.Enter();
            var thread = new FileThread { Subject = "a <b>bold</b>\r\nname", BodyForDataTransmission = "<p>ok</p><script>alert(1)</script>" };
            // Formatting works on the object alone: tags leave the subject and script leaves the
            // body before any save.
            FileEventManager.Instance().ExecuteBeforeFileThreadChangeEvents(thread, ObjectState.Update);
            Assert.DoesNotContain("<b>", thread.Subject);
            Assert.DoesNotContain("script", thread.BodyForDataTransmission);
        }

        [Fact]
        public void Search_BuildsTheIndexFromTheFiles_AndFindsChineseAndEnglishKeywords()
        {
            // Every file row is deleted first, so the index built below holds only the four rows
            // inserted here.
            MessageCenterTests.Scalar("delete from pribenix_FileThreads");
            MessageCenterTests.Scalar("insert into pribenix_FileThreads (OwnerUserID, Author, Subject, Body, Tags) values "
                + "(1, 'admin', '年度报告', '公司的财务数据', '报告'), (1, 'admin', 'Project plan', 'milestones and budget', 'plan'), "
                + "(1, 'admin', '会议记录', 'meeting notes about the budget', '')");
            // This row also contains budget but has AuditingStatus 20. The total of 2 asserted
            // below shows it is left out of the results.
            MessageCenterTests.Scalar("insert into pribenix_FileThreads (OwnerUserID, Author, Subject, Body, AuditingStatus) values (1, 'admin', '待审核报告', 'budget', 20)");
            InProcessSite.Enter();
            FileSearchManager manager = FileSearchManager.Instance();
            // Deleting the directory makes InitializeIndex build the index anew from the database
            // rather than add to an existing one.
            if (Directory.Exists(manager.PhysicalIndexDirectory))
                Directory.Delete(manager.PhysicalIndexDirectory, true);
            manager.InitializeIndex(manager.PhysicalIndexDirectory);

            // Only 年度报告 has 财务, in its body. Highlight font tags are removed from each subject
            // before comparing, so the check holds whether or not the subject was highlighted.
            Assert.Equal(new[] { "年度报告" }, manager.Search(new FileThreadFullTextQuery { Keyword = "财务" }).Records.Select(t => t.Subject.Replace("<font color=\"#c60a00\">", "").Replace("</font>", "")));
            var budget = manager.Search(new FileThreadFullTextQuery { Keyword = "budget", SortBy = FullTextQueryFileThreadsSortBy.LastUpdatedDate });
            // budget appears in the bodies of two rows without that status, Project plan and 会议记录.
            Assert.Equal(2, budget.TotalRecords);
            Assert.Contains("budget", budget.Records[0].Summary);
        }

        [Fact]
        public void ClubFilePages_ShowRecommendedAndSiteFiles_AndTheManagerRemovesRecommendations()
        {
            new WebClient(InstalledSite.BaseUrl).Register("clubfan", "secret11");
            var owner = new WebClient(InstalledSite.BaseUrl);
            owner.Register("clubboss", "secret12");
            MessageCenterTests.Scalar("insert into pribenix_Clubs (ClubName, DomainName, OwnerUserID) select 'File Club', 'fileclub', UserID from pribenix_Users where UserName = 'clubboss'");
            MessageCenterTests.Scalar("insert into pribenix_ClubMembers (ClubID, UserID, MemberRole) select c.ClubID, u.UserID, 1 from pribenix_Clubs c, pribenix_Users u where c.DomainName = 'fileclub' and u.UserName = 'clubfan'");
            MessageCenterTests.Scalar("insert into pribenix_FileThreads (OwnerUserID, Author, Subject) values (1, 'admin', '课程表'), (1, 'admin', '通讯录'), (1, 'admin', '章程')");
            // clubfan recommends 课程表 and 通讯录, and clubboss recommends 章程, so the page can split
            // recommendations by who made them.
            MessageCenterTests.Scalar("insert into pribenix_ClubCommendFileThreads (ClubID, ThreadID, Commender, CommenderUserID, Subject) "
                + "select c.ClubID, t.ThreadID, u.UserName, u.UserID, t.Subject from pribenix_Clubs c, pribenix_FileThreads t, pribenix_Users u "
                + "where c.DomainName = 'fileclub' and ((t.Subject in ('课程表', '通讯录') and u.UserName = 'clubfan') or (t.Subject = '章程' and u.UserName = 'clubboss'))");

            var fan = new WebClient(InstalledSite.BaseUrl);
            fan.SignIn("User/login.aspx", "clubfan", "secret11");
            // Each Substring runs from a section's marker to the end of the page, so a check also
            // covers any later sections. A missing marker makes IndexOf return -1, and Substring
            // then throws.
            string home = fan.Get("c/fileclub/File");
            Assert.Contains("章程", home.Substring(home.IndexOf("commendedFiles")));
            Assert.Contains("通讯录", home.Substring(home.IndexOf("siteFiles")));
            // clubfan's own recommendations must include 课程表 and leave out 章程, which clubboss
            // recommended.
            string mine = home.Substring(home.IndexOf("myCommendedFiles"));
            Assert.Contains("课程表", mine);
            Assert.DoesNotContain("章程", mine);

            owner.SignIn("User/login.aspx", "clubboss", "secret12");
            // The IDs come in ascending order, comma separated. For 4,5,6 the first post sends 4
            // and the second sends 5,6 as one field value.
            string ids = MessageCenterTests.Scalar("select group_concat(CommendID order by CommendID) from pribenix_ClubCommendFileThreads").ToString();
            Assert.Contains("课程表", owner.Get("c/fileclub/File/ManageCommendedFiles"));
            owner.Post("c/fileclub/File/DeleteCommendFileItems", new System.Collections.Generic.Dictionary<string, string> { { "commendItemsCheckBoxGroup", ids.Split(',')[0] } });
            Assert.Equal(2, (int)MessageCenterTests.Scalar("select count(*) from pribenix_ClubCommendFileThreads"));
            // The remaining IDs go as a single comma-separated value, and the count falling to 0
            // shows the handler deletes every listed ID.
            owner.Post("c/fileclub/File/DeleteCommendFileItems", new System.Collections.Generic.Dictionary<string, string> { { "commendItemsCheckBoxGroup", ids.Substring(ids.IndexOf(',') + 1) } });
            Assert.Equal(0, (int)MessageCenterTests.Scalar("select count(*) from pribenix_ClubCommendFileThreads"));
        }
    }
}
