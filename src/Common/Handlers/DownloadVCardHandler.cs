/*
 * Sends a user's contact card as a .vcf download. It looks up the user from the UserID query value
 * and converts that user to a Contact with the current visitor as the viewer. It then wraps the
 * contact and writes it to the response stream through VCardHelper.
 */
using System.Web;

using DalroNia.Application;
using DalroNia.Utils;

namespace DalroNia.Common.Handlers
{
    /// <summary>
    /// 下载用户的名片（vCard）：~/services/DownloadVCard.ashx?UserID=，只含该用户的隐私设置对当前访问者公开的资料
    /// </summary>
    public class DownloadVCardHandler : IHttpHandler
    {
        #region IHttpHandler 成员

        public void ProcessRequest(HttpContext context)
        {
            User user = Users.GetUser(context.Request.QueryString.GetInt("UserID", 0), false);
            // An unknown user gets a 404 and no card.
            if (user == null)
            {
                WebUtils.Return404(context);
                return;
            }

            Contact contact = Contacts.ConvertUserToContact(user, Globals.GetCurrentUser());
            VCardWraper wraper = new VCardWraper(contact);

            // Clearing drops any buffered output so the download holds only the vCard.
            context.Response.Clear();
            context.Response.ContentType = "text/x-vcard";
            context.Response.Charset = "utf-8";
            // The file name is the URL-encoded user name plus ".vcf".
            context.Response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(user.UserName) + ".vcf");
            VCardHelper.ExportToVCard(context.Response.OutputStream, wraper.VContact);
            context.Response.OutputStream.Flush();
        }

        /// <summary>
        /// Reusable because the handler keeps no state in fields.
        /// </summary>
        public bool IsReusable
        {
            get { return true; }
        }

        #endregion
    }
}
