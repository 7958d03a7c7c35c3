/*
 * Back-office controller for the customer-service mailbox, abuse reports and bulk notifications.
 * Page actions return a view with a title and an optional page index. Control_ actions render the
 * partial lists and forms. The remaining actions change data, put a status in TempData and
 * redirect back to the matching Control_ action so the list is drawn again. Mailbox calls run as
 * the fixed customer-service user, except that read markers on received threads go to the system
 * receiver ID. Bulk actions read comma-separated IDs from checkbox-group form fields.
 */
using System;
using System.Web.Mvc;
using System.Web;
using System.Collections.Generic;
using System.Data;
using System.Net.Mail;

using DalroNia.Configuration;
using DalroNia.Web;
using DalroNia.Utils;

namespace DalroNia.Common.Controllers
{
    [ManageAuthorize]
    public class ManageMessageController : ManageControllerBase
    {
        /// <summary>
        /// Owner ID of the customer-service mailbox. Inbox and outbox listings, deletions, most
        /// read flags, sending and replies all use it.
        /// </summary>
        private const int CustomerServiceUserID = -102;
        /// <summary>
        /// Read-flag owner, used only in Control_ShowMessage when the shown message has the
        /// Receiver type.
        /// </summary>
        private const int SystemReceiverUserID = -101;

        #region 私信管理

        public ActionResult MessageInBox(int? pageIndex)
        {
            SetPageTitle("客服收件箱");
            // The page index goes to ViewData unchanged, so null stays null here; only the
            // Control_ actions default it to page 1.
            ViewData["PageIndex"] = pageIndex;
            return View("Pages/Messages/MessageInBox.aspx");
        }

        public ActionResult MessageOutBox(int? pageIndex)
        {
            SetPageTitle("客服发件箱");
            ViewData["PageIndex"] = pageIndex;
            return View("Pages/Messages/MessageOutBox.aspx");
        }

        public ActionResult ShowMessage(int threadID)
        {
            SetPageTitle("显示消息详细内容");
            ViewData["ThreadID"] = threadID;
            return View("Pages/Messages/ShowMessage.aspx");
        }

        #region Controls


        public ActionResult Control_MessageInBox(int? pageIndex)
        {
            // The unread count is taken for the same customer-service mailbox that is listed on
            // the next line.
            ViewData["NoReadCount"] = PrivateMessages.GetNoReadCount(CustomerServiceUserID);
            // Ten items per page. A missing page index means page 1, but 0 or negative values are
            // passed on unchanged.
            PagingDataSet<PrivateMessageInboxItem> data = PrivateMessages.GetPrivateMessagesFromInbox(new PrivateMessageInboxItemQuery { PageSize = 10, UserID = CustomerServiceUserID, PageIndex = (pageIndex.HasValue) ? pageIndex.Value : 1 });
            return PartialView("Controls/Messages/MessageInBox.ascx", data);
        }

        public ActionResult Control_MessageOutBox(int? pageIndex)
        {
            PagingDataSet<PrivateMessageOutboxItem> data = PrivateMessages.GetPrivateMessagesFromOutbox(new PrivateMessageOutboxItemQuery { PageSize = 10, UserID = CustomerServiceUserID, PageIndex = (pageIndex.HasValue) ? pageIndex.Value : 1 });
            return PartialView("Controls/Messages/MessageOutBox.ascx", data);
        }

        public ActionResult Control_SendMessage(string toUserName)
        {
            // Looks up the recipient by user name. An unknown name throws UserSpecifiedNotFound
            // instead of rendering the form, and the found User becomes the form's model.
            User writeToUser = Users.GetUser(toUserName);
            if (writeToUser == null)
            {
                throw new PRIBENIXException(ExceptionType.UserSpecifiedNotFound);
            }
            return View("Controls/Messages/SendMessage.ascx", writeToUser);
        }

        public ActionResult Control_ShowMessage(int threadID)
        {
            //标记阅读状态
            PrivateMessage message = PrivateMessages.GetPrivateMessage(threadID, true);
            // A missing thread raises PrivateMessageNotFound rather than rendering an empty view.
            if (message == null)
            {
                throw new PRIBENIXException(ExceptionType.PrivateMessageNotFound);
            }
            // The message type decides whose read flag is set: Receiver clears it for the system
            // receiver ID, and any other type clears it for the customer-service mailbox.
            if (message.MessageType == PrivateMessageType.Receiver)
            {
                //清除提示信息
                PrivateMessages.SetReadFlag(SystemReceiverUserID, message.ThreadID, true);
            }
            else
            {
                PrivateMessages.SetReadFlag(CustomerServiceUserID, message.ThreadID, true);
            }
            
            return View("Controls/Messages/ShowMessage.ascx", message);
        }

        #endregion

        public ActionResult DeleteInBoxMessage(int threadID, int? pageIndex)
        {
            PrivateMessages.DeletePrivateMessageFromInbox(CustomerServiceUserID, threadID);
            TempData["StatusMessageType"] = 1;
            TempData["StatusMessageContent"] = "删除操作成功";
            // Returns to the same inbox page. Status type 1 is the success value used throughout
            // this controller, and -1 is the failure value.
            return RedirectToAction("Control_MessageInBox", new { pageIndex = pageIndex });
        }

        public ActionResult DeleteOutBoxMessage(int threadID, int? pageIndex)
        {
            PrivateMessages.DeletePrivateMessageFromOutbox(CustomerServiceUserID, threadID);
            TempData["StatusMessageType"] = 1;
            TempData["StatusMessageContent"] = "删除操作成功";
            return RedirectToAction("Control_MessageOutBox", new { pageIndex = pageIndex });
        }

        public ActionResult DeleteInBoxMessages()
        {
            // The checkbox group arrives as one comma-separated string. For example, "12,0,7"
            // deletes threads 12 and 7 and skips 0.
            string messageInBoxCheckBoxGroup = Request.Form["MessageInBoxCheckBoxGroup"];
            if (!string.IsNullOrEmpty(messageInBoxCheckBoxGroup))
            {
                string[] messageIDList = messageInBoxCheckBoxGroup.Split(new char[] { ',' });
                // Splitting a non-empty string always yields at least one element. An empty or
                // non-numeric entry, as in "3,,5", makes int.Parse throw after the earlier IDs
                // have already been deleted.
                if (messageIDList != null && messageIDList.Length>0)
                {
                   foreach (string messageIDStr in messageIDList)
                    {
                        int messageID = int.Parse(messageIDStr);
                        if(messageID>0)
                            PrivateMessages.DeletePrivateMessageFromInbox(CustomerServiceUserID, messageID);
                    }
                }
            }
            TempData["StatusMessageType"] = 1;
            TempData["StatusMessageContent"] = "批量删除操作成功";
            // Goes back to page 1 because the deletions can shrink the list below the previous
            // page.
            return RedirectToAction("Control_MessageInBox", new { pageIndex = 1 });
        }

        public ActionResult DeleteOutBoxMessages()
        {
            string messageOutBoxCheckBoxGroup = Request.Form["MessageOutBoxCheckBoxGroup"];
            if (!string.IsNullOrEmpty(messageOutBoxCheckBoxGroup))
            {
                // Uses the same parsing as DeleteInBoxMessages, applied to the outbox checkbox
                // group and to outbox deletions.
                string[] messageIDList = messageOutBoxCheckBoxGroup.Split(new char[] { ',' });
                if (messageIDList != null && messageIDList.Length > 0)
                {
                    foreach (string messageIDStr in messageIDList)
                    {
                        int messageID = int.Parse(messageIDStr);
                        if (messageID > 0)
                            PrivateMessages.DeletePrivateMessageFromOutbox(CustomerServiceUserID, messageID);
                    }
                }
            }
            TempData["StatusMessageType"] = 1;
            TempData["StatusMessageContent"] = "批量删除操作成功";
            return RedirectToAction("Control_MessageOutBox", new { pageIndex = 1 });
        }


        public ActionResult SetMessageReadStatus(bool isread, int? pageIndex)
        {
            // Reads the IDs from the inbox checkbox group and applies isread to each positive one.
            // Unlike the deletions, it sets no status message and keeps the current page.
            string messageInBoxCheckBoxGroup = Request.Form["MessageInBoxCheckBoxGroup"];
            if (!string.IsNullOrEmpty(messageInBoxCheckBoxGroup))
            {
                string[] messageIDList = messageInBoxCheckBoxGroup.Split(new char[] { ',' });
                if (messageIDList != null && messageIDList.Length > 0)
                {
                    foreach (string messageIDStr in messageIDList)
                    {
                        int messageID = int.Parse(messageIDStr);
                        if (messageID > 0)
                            PrivateMessages.SetReadFlag(CustomerServiceUserID, messageID, isread);
                    }
                }
            }
            return RedirectToAction("Control_MessageInBox", new { pageIndex = pageIndex });
        }

        public ActionResult CreateMessage()
        {

            // A missing receiverID becomes 0. If no user is found, the form is reopened for the
            // posted toUserName with status -1.
            int toUserID = Request.Form.GetInt("receiverID", 0);
            User writeToUser = Users.GetUser(toUserID);
            if (writeToUser == null)
            {
                TempData["StatusMessageType"] = -1;
                TempData["StatusMessageContent"] = "抱歉，没有找到收件人";
                return RedirectToAction("Control_SendMessage", new { toUserName = Request.Form["toUserName"] });
            }

            PrivateMessage message = new PrivateMessage();
            // The subject is trimmed before conversion and the body is not. The two fields go
            // through Formatter with different flag pairs.
            message.Subject = Formatter.ConvertPlainTextForStorage(Request.Form.GetString("subject", string.Empty).Trim(), false, false);
            message.Body = Formatter.ConvertPlainTextForStorage(Request.Form["body"],true,true);
            message.SenderUserID = CustomerServiceUserID;
            message.ReceiverUserID = toUserID;
            message.Receiver = writeToUser.DisplayName;
            // The message is sent from the customer-service mailbox with type Sender. The redirect
            // uses the stored UserName, which reopens the form for the same recipient.
            message.MessageType = PrivateMessageType.Sender;

            PrivateMessages.SendMessage(message);

            TempData["StatusMessageType"] = 1;
            TempData["StatusMessageContent"] = "新私信已成功发送";
            return RedirectToAction("Control_SendMessage", new { toUserName = writeToUser.UserName });
        }

        public ActionResult ReplyMessage(int threadID)
        {
            // Loads the thread being answered. Its PostID becomes the reply's parent, and its
            // subject becomes the base of the reply subject, so Hello turns into 回复:Hello.
            PrivateMessage parentMsg = PrivateMessages.GetPrivateMessage(threadID, true);
            if (parentMsg == null)
            {
                TempData["StatusMessageType"] = -1;
                TempData["StatusMessageContent"] = "抱歉，没有找到私信";
                return RedirectToAction("ShowMessage", new { threadID = threadID });
            }

            string replymsg = Request.Form.GetString("body", string.Empty);

            // The reply is posted as the customer-service ID under the fixed author name 客服, and
            // the parent message is passed along with the new post.
            PrivateMessages.ReplyMessage(new PrivateMessagePost()
            {
                ThreadID = threadID,
                ParentPostID = parentMsg.PostID,
                UserID = CustomerServiceUserID,
                Author = "客服",
                Subject = String.Format("回复:{0}", parentMsg.Subject),
                Body = replymsg
            }, parentMsg);

            TempData["StatusMessageType"] = 1;
            TempData["StatusMessageContent"] = "回复消息操作成功";
            return RedirectToAction("Control_ShowMessage", new { threadID = threadID });
        }

        #endregion

        #region 举报管理


        public ActionResult ManageImpeaches(bool? sortBy, int? pageIndex)
        {
            SetPageTitle("举报管理");
            return View("Pages/Messages/ManageImpeaches.aspx");
        }
        
        /// <summary>
        /// Turns the posted order choice into a redirect that restarts at page 1, because a new
        /// order changes which reports each page holds.
        /// </summary>
        public ActionResult ListImpeachSortBy()
        {
            string impeachReportOrderBy = Request.Form["impeachReportOrderBy"];
            return RedirectToAction("Control_ListImpeach", new
            {
                sortBy = impeachReportOrderBy ,
                pageIndex = 1
            });  
        }

        [ManageAuthorize]
        public ActionResult Control_ListImpeach(string sortBy, int? pageIndex)
        {
            // The page defaults to 1 and only values above 1 replace it, so null, 0 and negative
            // values all show the first page. Each page holds 15 reports.
            int page = 1;
            if (pageIndex.HasValue && pageIndex.Value > 1)
            {
                page = pageIndex.Value;
            }
            int pageSize = 15;
            PagingDataSet<ImpeachReport> impeachReport = new PagingDataSet<ImpeachReport>();

            // An empty sortBy passes null as the ordering flag. Otherwise Convert.ToBoolean
            // accepts true or false in any letter case and throws FormatException on other text.
            // The parsed flag reaches the view only in that branch.
            if (string.IsNullOrEmpty(sortBy))
            {
                impeachReport = ImpeachReports.GetImpeachReports(null, pageSize, page);
            }
            else
            {
                impeachReport = ImpeachReports.GetImpeachReports(Convert.ToBoolean(sortBy), pageSize, page);
                ViewData["sortBy"] = Convert.ToBoolean(sortBy);
            }
            return PartialView("Controls/Messages/ListImpeach.ascx",impeachReport);
        }

        public ActionResult Control_ShowImpeach(string originalUrl,string remark)
        {
            ViewData["originalUrl"] = originalUrl;
            ViewData["remark"] = remark;
            return PartialView("Controls/Messages/ShowImpeach.ascx");
        }

        public ActionResult DeleteImpeachReport(int reportID, int? pageIndex,string sortBy)
        {
            // Wraps the single ID in a list so the bulk delete can be reused, then returns to the
            // same page and order.
            ImpeachReports.DeleteImpeachReports(new List<int> { reportID });
            return RedirectToAction("Control_ListImpeach", new
            {
                sortBy = sortBy,
                pageIndex = pageIndex
            });
        }

        public ActionResult DeleteImpeachReports(int? pageIndex)
        {
            string[] impeachReportList = null;
            // IDs of 0 or below are dropped. For "4,0,9", reports 4 and 9 go to
            // DeleteImpeachReports in one call; a non-numeric entry makes Convert.ToInt32 throw
            // before anything is deleted.
            if (!string.IsNullOrEmpty(Request.Form.GetString("impeachReportCheckBoxGroup", string.Empty)))
            {
                impeachReportList = Request.Form.GetString("impeachReportCheckBoxGroup", string.Empty).Split(new char[] { ',' });

                if (impeachReportList != null && impeachReportList.Length > 0)
                {
                    List<int> reportIDList = new List<int>();
                    foreach (string reportID in impeachReportList)
                    {
                        if(Convert.ToInt32(reportID)>0)
                         reportIDList.Add(Convert.ToInt32(reportID));
                    }
                    ImpeachReports.DeleteImpeachReports(reportIDList);
                }
            }
            // The current order is read from the form rather than from a parameter, so the list
            // keeps its sorting after the delete.
            string impeachReportOrderBy = Request.Form["impeachReportOrderBy"];
            return RedirectToAction("Control_ListImpeach", new
            {
                pageIndex = pageIndex,
                sortBy = impeachReportOrderBy
            });  

        }

        [ManageAuthorize]
        public ActionResult UpdateImpeachReportStatus(int reportID, bool newCompletedStatus, int? pageIndex, string sortBy)
        {
            // Sets one report's completed flag, then shows the same page and order again.
            ImpeachReports.UpdateImpeachReportStatus(reportID, newCompletedStatus);
            return RedirectToAction("Control_ListImpeach", new
            {
                sortBy = sortBy,
                pageIndex = pageIndex
            });  
        }

        public ActionResult UpdateImpeachReportStatuses(bool newCompletedStatus, int? pageIndex)
        {
            bool? sortBy = null;
            bool isBool = false;
            // TryParse's return value overwrites the out value, so isBool ends up true exactly
            // when the field parses as a boolean.
            isBool = bool.TryParse(Request.Form["impeachReportOrderBy"], out isBool);
            if (isBool)
            {
                sortBy = Convert.ToBoolean(Request.Form["impeachReportOrderBy"]);
            }
            string[] impeachReportList = null;
            if (!string.IsNullOrEmpty(Request.Form.GetString("impeachReportCheckBoxGroup", string.Empty)))
            {
                impeachReportList = Request.Form.GetString("impeachReportCheckBoxGroup", string.Empty).Split(new char[] { ',' });

                if (impeachReportList != null && impeachReportList.Length > 0)
                {
                    // Unlike the bulk delete, each positive ID is updated by its own call.
                    foreach (string reportID in impeachReportList)
                    {
                        if (Convert.ToInt32(reportID) > 0)
                            ImpeachReports.UpdateImpeachReportStatus(Convert.ToInt32(reportID), newCompletedStatus);
                    }
                }
            }
            string impeachReportOrderBy = Request.Form["impeachReportOrderBy"];
            // The redirect passes the raw order string from the form, not the parsed sortBy.
            return RedirectToAction("Control_ListImpeach", new
            {
                sortBy = impeachReportOrderBy,
                pageIndex = pageIndex
            });  

        }

        #endregion

        #region 群发消息

        public ActionResult MassSystemMessage()
        {
            SetPageTitle("群发消息");

            //get the user role
            List<Role> roles = Roles.GetRolesByApplicationID(ApplicationIDs.Instance().User(), true);
            // The roles of the user application are passed as the page's model.
            return View("Pages/Messages/MassSystemMessage.aspx",roles);
        }

        public ActionResult MassSystemMessageAction()
        {
            // The receiver type and transport mode arrive as integers cast to enums, 0 when
            // absent. A cast value does not have to match a named member.
            ReceiversTypes type = (ReceiversTypes)Request.Form.GetInt("type", 0);
            string subject = Request.Form.GetString("subject", string.Empty);
            string body = Request.Form.GetString("body", string.Empty);
            TransportModes transportMode = (TransportModes)Request.Form.GetInt("transportMode", 0);
            
            
            // If either field is empty, nothing is sent. Both values are kept in TempData so the
            // form can be refilled, and an error status is shown.
            if (string.IsNullOrEmpty(subject) || string.IsNullOrEmpty(body))
            {
                TempData["subject"] = subject;
                TempData["body"] = body;

                TempData["StatusMessageData"] = new StatusMessageData(StatusMessageType.Error, "标题和内容都不允许为空");
                return RedirectToAction("MassSystemMessage");
            }


            PagingDataSet<PersonUser> receivers = null;
            PersonUserQuery query = new PersonUserQuery();
            // Paging is turned off and the page size is set from Int32.MaxValue through
            // GetSafeSqlInt, so one query returns every matching user.
            query.EnablePaging = false;
            query.PageSize = Utils.ValueHelper.GetSafeSqlInt(Int32.MaxValue);

            if (type==ReceiversTypes.UserRole)
            {//role
                // A missing roleID falls back to 5.
                int roleID = Request.Form.GetInt("roleID", 5);
                query.RoleID=roleID;
                receivers = Users.GetPersonUsers(query);

                SendMessage(subject, body, receivers.Records, transportMode);
            }
            else if(type==ReceiversTypes.UserRank)
            {//user rank
                int minRank = Request.Form.GetInt("minRank", 1);
                int maxRank = Request.Form.GetInt("maxRank", 1);
                // Reversed bounds are swapped: minRank 5 and maxRank 2 become ranks 2 to 5, which
                // means four queries and four send batches. The same query object is reused with
                // only Rank changed.
                if(maxRank<minRank)
                {
                    int tmp=maxRank;
                    maxRank=minRank;
                    minRank=tmp;
                }
                for (int i = minRank; i <= maxRank; i++)
                {
                    query.Rank = i;
                    receivers = Users.GetPersonUsers(query);

                    SendMessage(subject, body, receivers.Records, transportMode);
                }
            }
            else
            {
                // Any other receiver type, including 0, targets all users with no role or rank
                // filter.
                receivers = Users.GetPersonUsers(query);
                SendMessage(subject, body, receivers.Records, transportMode);
            }

            // Success is reported no matter what happened to each receiver, because SendMessage
            // skips failed e-mail addresses without reporting them.
            TempData["StatusMessageData"] = new StatusMessageData(StatusMessageType.Success,"群发消息成功");
            return RedirectToAction("MassSystemMessage");
           
        }

        /// <summary>
        /// Sends one item per receiver, depending on the mode. Private messages get
        /// Formatter-converted text from the customer-service mailbox, e-mails get the raw subject
        /// and body, and any other mode sends nothing.
        /// </summary>
        private void SendMessage(string subject,string body,IList<PersonUser> receivers, TransportModes mode)
        {
            foreach (PersonUser receiver in receivers)
            {
                if (mode == TransportModes.PrivateMessage)
                {
                    PrivateMessages.SendMessage(new PrivateMessage()
                    {
                        Subject = Formatter.ConvertPlainTextForStorage(subject, false, false),
                        Body = Formatter.ConvertPlainTextForStorage(body, true, true),
                        SenderUserID = CustomerServiceUserID,
                        ReceiverUserID = receiver.UserID,
                        Receiver = receiver.DisplayName,
                        MessageType = PrivateMessageType.Sender
                    });
                }
                else if (mode == TransportModes.Email)
                {
                    MailMessage message = new MailMessage();
                    message.Subject = subject;
                    message.Body = body;
                    try
                    {
                        // The MailAddress constructor throws on an empty or malformed address. A
                        // failure with either the site's From address or the receiver's address
                        // skips only this receiver.
                        message.From = new MailAddress(SiteSettingsManager.GetSiteSettings().AdminEmailAddress, Globals.SiteName);
                        message.To.Add(new MailAddress(receiver.PrivateEmail, receiver.DisplayName));                        
                    }
                    catch
                    {
                        continue;
                    }

                    // The finished message is handed to Emails.EnqueuEmail rather than sent here.
                    Emails.EnqueuEmail(message);
                }
            }
        }

        #endregion

    }
}
