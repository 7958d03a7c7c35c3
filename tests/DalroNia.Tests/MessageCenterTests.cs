using System.Collections.Generic;
using System.Data.SqlClient;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>The admin's message center (ManageMessageController): customer-service messages, abuse reports, mass messages.</summary>
    [Collection("Site")]
    public class MessageCenterTests
    {
        private const string Path = "Manage/ManageMessage.aspx/";

        public MessageCenterTests(InstalledSite site)
        {
        }

        internal static object Scalar(string sql)
        {
            using (var connection = new SqlConnection(InstalledSite.ConnectionString))
            {
                connection.Open();
                return new SqlCommand(sql, connection).ExecuteScalar();
            }
        }

        internal static WebClient Admin()
        {
            var admin = new WebClient(InstalledSite.BaseUrl);
            admin.Post("Manage/Manage.aspx/ManageLogin", new Dictionary<string, string> { { "userName", InstalledSite.AdminName }, { "password", InstalledSite.AdminPassword }, { "returnUrl", "/Manage/Default.aspx" } });
            return admin;
        }

        /// <summary>A message from a user to customer service (-102), as no user screen sends one.</summary>
        private static string MessageToCustomerService(string userName, string subject)
        {
            Scalar("insert into pribenix_PrivateMessages (SenderUserID, Sender, ReceiverUserID, Receiver, Subject, Body, MessageType) "
                + "select UserID, UserName, -102, '客服', '" + subject + "', 'body of " + subject + "', 1 from pribenix_Users where UserName = '" + userName + "'");
            string id = Scalar("select max(ThreadID) from pribenix_PrivateMessages").ToString();
            Scalar("insert into pribenix_PrivateMessagePosts (ThreadID, UserID, Author, Subject, Body) select ThreadID, SenderUserID, Sender, Subject, Body from pribenix_PrivateMessages where ThreadID = " + id);
            Scalar("insert into pribenix_PrivateMessageInbox (UserID, ThreadID) values (-102, " + id + ")");
            return id;
        }

        [Fact]
        public void Admin_SendsAsCustomerService_AndHandlesTheInbox()
        {
            new WebClient(InstalledSite.BaseUrl).Register("frank", "secret6");
            var admin = Admin();
            admin.Get(Path + "Control_SendMessage?toUserName=frank");
            string receiverID = Scalar("select UserID from pribenix_Users where UserName = 'frank'").ToString();
            admin.Post(Path + "CreateMessage", new Dictionary<string, string> { { "receiverID", receiverID }, { "toUserName", "frank" }, { "subject", "欢迎" }, { "body", "你好" } });
            Assert.Contains("新私信已成功发送", admin.Html);
            Assert.Equal(1, (int)Scalar("select count(*) from pribenix_PrivateMessageInbox b join pribenix_PrivateMessages m on m.ThreadID = b.ThreadID where b.UserID = " + receiverID + " and m.Subject = '欢迎'"));
            Assert.Contains("欢迎", admin.Get(Path + "MessageOutBox"));
            admin.Post(Path + "CreateMessage", new Dictionary<string, string> { { "receiverID", "999999" }, { "toUserName", "frank" }, { "subject", "x" }, { "body", "x" } });
            Assert.Contains("抱歉，没有找到收件人", admin.Html);

            string first = MessageToCustomerService("frank", "求助一");
            string second = MessageToCustomerService("frank", "求助二");
            string inbox = admin.Get(Path + "MessageInBox");
            Assert.Contains("求助一", inbox);
            Assert.Contains("求助二", inbox);

            Assert.Contains("body of 求助一", admin.Get(Path + "ShowMessage?threadID=" + first));
            Assert.Equal(1, (int)Scalar("select count(*) from pribenix_PrivateMessageInbox where UserID = -102 and IsRead = 1 and ThreadID = " + first));
            admin.Post(Path + "ReplyMessage?threadID=" + first, new Dictionary<string, string> { { "body", "已处理" } });
            Assert.Contains("已处理", admin.Html);
            Assert.Equal(1, (int)Scalar("select count(*) from pribenix_PrivateMessageInbox where IsRead = 0 and UserID = " + receiverID + " and ThreadID = " + first));

            admin.Post(Path + "SetMessageReadStatus?isread=false", new Dictionary<string, string> { { "MessageInBoxCheckBoxGroup", first } });
            Assert.Equal(0, (int)Scalar("select count(*) from pribenix_PrivateMessageInbox where UserID = -102 and IsRead = 1"));
            admin.Get(Path + "DeleteInBoxMessage?threadID=" + first);
            admin.Post(Path + "DeleteInBoxMessages", new Dictionary<string, string> { { "MessageInBoxCheckBoxGroup", second } });
            Assert.Equal(0, (int)Scalar("select count(*) from pribenix_PrivateMessageInbox where UserID = -102"));
        }

        [Fact]
        public void Admin_SortsCompletesAndDeletesAbuseReports()
        {
            for (int i = 1; i <= 4; i++)
                Scalar("insert into pribenix_ImpeachReports (Reporter, OriginalUrl, Remark, DateCreated) values ('r', '/report/" + i + "', 'spam', now(3) + interval " + i + " second)");
            string id1 = Scalar("select ReportID from pribenix_ImpeachReports where OriginalUrl = '/report/1'").ToString();
            string id2 = Scalar("select ReportID from pribenix_ImpeachReports where OriginalUrl = '/report/2'").ToString();
            string id3 = Scalar("select ReportID from pribenix_ImpeachReports where OriginalUrl = '/report/3'").ToString();
            var admin = Admin();
            string list = admin.Get(Path + "ManageImpeaches");
            Assert.True(list.IndexOf("/report/4") < list.IndexOf("/report/1"));

            admin.Get(Path + "UpdateImpeachReportStatus?reportID=" + id1 + "&newCompletedStatus=true");
            admin.Post(Path + "ListImpeachSortBy", new Dictionary<string, string> { { "impeachReportOrderBy", "True" } });
            Assert.True(admin.Html.IndexOf("/report/1") < admin.Html.IndexOf("/report/4"));
            admin.Post(Path + "UpdateImpeachReportStatuses?newCompletedStatus=true", new Dictionary<string, string> { { "impeachReportCheckBoxGroup", id2 + "," + id3 } });
            Assert.Equal(3, (int)Scalar("select count(*) from pribenix_ImpeachReports where IsCompleted = 1"));

            admin.Get(Path + "DeleteImpeachReport?reportID=" + id1);
            admin.Post(Path + "DeleteImpeachReports", new Dictionary<string, string> { { "impeachReportCheckBoxGroup", id2 + "," + id3 } });
            Assert.Equal(1, (int)Scalar("select count(*) from pribenix_ImpeachReports"));
            Assert.Contains("/report/4", admin.Html);
        }

        [Fact]
        public void Admin_MassSendsToAllUsers_ToARole_AndToARankRange_AndByEmail()
        {
            new WebClient(InstalledSite.BaseUrl).Register("gina", "secret7");
            Scalar("update pribenix_Users set `Rank` = 3 where UserName = 'gina'");
            string roleID = Scalar("select RoleID from pribenix_Roles where RoleName = 'Administrators'").ToString();
            var admin = Admin();
            Assert.Contains("超级管理员", admin.Get(Path + "MassSystemMessage"));
            const string received = "select count(*) from pribenix_PrivateMessageInbox b join pribenix_PrivateMessages m on m.ThreadID = b.ThreadID join pribenix_Users u on u.UserID = b.UserID where u.UserName = '{0}' and m.Subject = '{1}'";

            admin.Post(Path + "MassSystemMessageAction", new Dictionary<string, string> { { "type", "0" }, { "subject", "全体通知" }, { "body", "b" }, { "transportMode", "0" } });
            Assert.Contains("群发消息成功", admin.Html);
            Assert.Equal(1, (int)Scalar(string.Format(received, "gina", "全体通知")));
            Assert.Equal(1, (int)Scalar(string.Format(received, InstalledSite.AdminName, "全体通知")));

            admin.Post(Path + "MassSystemMessageAction", new Dictionary<string, string> { { "type", "1" }, { "roleID", roleID }, { "subject", "管理员通知" }, { "body", "b" }, { "transportMode", "0" } });
            Assert.Equal(1, (int)Scalar(string.Format(received, InstalledSite.AdminName, "管理员通知")));
            Assert.Equal(0, (int)Scalar(string.Format(received, "gina", "管理员通知")));

            admin.Post(Path + "MassSystemMessageAction", new Dictionary<string, string> { { "type", "2" }, { "minRank", "4" }, { "maxRank", "2" }, { "subject", "等级通知" }, { "body", "b" }, { "transportMode", "0" } });
            Assert.Equal(1, (int)Scalar(string.Format(received, "gina", "等级通知")));
            Assert.Equal(0, (int)Scalar(string.Format(received, InstalledSite.AdminName, "等级通知")));

            admin.Post(Path + "MassSystemMessageAction", new Dictionary<string, string> { { "type", "2" }, { "minRank", "3" }, { "maxRank", "3" }, { "subject", "邮件通知" }, { "body", "b" }, { "transportMode", "1" } });
            Assert.Equal(1, (int)Scalar("select count(*) from pribenix_EmailQueue where Subject = '邮件通知' and MailTo like '%gina@example.com%'"));

            admin.Post(Path + "MassSystemMessageAction", new Dictionary<string, string> { { "type", "0" }, { "subject", "" }, { "body", "b" } });
            Assert.Contains("标题和内容都不允许为空", admin.Html);
        }

        [Fact]
        public void ReplyInAThreadBetweenUsers_RaisesTheNewPrivateMessageNotice_ThroughTheRegisteredModule()
        {
            new WebClient(InstalledSite.BaseUrl).Register("henry", "secret8");
            new WebClient(InstalledSite.BaseUrl).Register("iris", "secret9");
            Scalar("insert into pribenix_PrivateMessages (SenderUserID, Sender, ReceiverUserID, Receiver, Subject, Body) "
                + "select h.UserID, h.UserName, i.UserID, i.UserName, '问候', '你好' from pribenix_Users h, pribenix_Users i where h.UserName = 'henry' and i.UserName = 'iris'");
            string id = Scalar("select max(ThreadID) from pribenix_PrivateMessages").ToString();
            Scalar("insert into pribenix_PrivateMessagePosts (ThreadID, UserID, Author, Subject, Body) select ThreadID, SenderUserID, Sender, Subject, Body from pribenix_PrivateMessages where ThreadID = " + id);

            Admin().Post(Path + "ReplyMessage?threadID=" + id, new Dictionary<string, string> { { "body", "客服回复" } });
            Assert.Equal(1, (int)Scalar("select count(*) from pribenix_NoticeRecords n join pribenix_Users u on u.UserID = n.UserID where u.UserName = 'henry' "
                + "and n.NoticeItemKey = 'NewPrivateMessage' and n.LeadingActor = 'iris' and n.RelativeItemID = " + id + " and n.Body = '客服回复'"));
        }
    }
}
