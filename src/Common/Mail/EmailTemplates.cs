/*
 * Loads email templates from per-language XML files and turns them into MailMessage objects.
 * GetTemplate tries the recipient's language first and then the site's. LoadTemplate maps the file
 * path, finds the email element whose type matches and reads its subject and body. The file is
 * read again on each call.
 */
using System.Net.Mail;
using System.Web.Hosting;
using System.Xml;

namespace DalroNia.Common.Mail
{
    /// <summary>
    /// 邮件模板：~/Languages/{语言}/Emails.xml 中的 &lt;email type="邮件类型"&gt;&lt;subject/&gt;&lt;body/&gt;&lt;/email&gt;
    /// </summary>
    public static class EmailTemplates
    {
        /// <summary>
        /// 按收件人的语言获取邮件模板（该语言没有时取站点语言），没有时返回null
        /// </summary>
        public static EmailTemplate GetTemplate(EmailType emailType, User user)
        {
            EmailTemplate template = null;
            if (user != null)
                template = LoadTemplate(emailType, user.Language);
            if (template == null)
                template = LoadTemplate(emailType, SiteSettingsManager.GetSiteSettings().Language);
            return template;
        }

        private static EmailTemplate LoadTemplate(EmailType emailType, string language)
        {
            // A null or empty language, or a missing file, returns null so GetTemplate can fall
            // back to the site language.
            if (string.IsNullOrEmpty(language))
                return null;
            string path = HostingEnvironment.MapPath("~/Languages/" + language + "/Emails.xml");
            if (!System.IO.File.Exists(path))
                return null;

            XmlDocument document = new XmlDocument();
            document.Load(path);
            // The enum is formatted by name, so type attributes must read like
            // "NewMiniBlogCommentNotification" rather than a number.
            XmlNode node = document.SelectSingleNode(string.Format("emails/email[@type='{0}']", emailType));
            if (node == null)
                return null;

            EmailTemplate template = new EmailTemplate();
            // A matching element needs both subject and body children; otherwise SelectSingleNode
            // returns null and reading InnerText throws.
            template.Subject = node.SelectSingleNode("subject").InnerText;
            template.HtmlBody = node.SelectSingleNode("body").InnerText;
            return template;
        }

        /// <summary>
        /// 由模板生成邮件，发件人为站点的不回复地址（没有时为管理员地址）
        /// </summary>
        public static MailMessage ConvertEmailTemplateToMailMessage(EmailTemplate template)
        {
            SiteSettings settings = SiteSettingsManager.GetSiteSettings();
            MailMessage message = new MailMessage();
            // The no-reply address is used when set, otherwise the admin address, with the site
            // name as the display name.
            message.From = new MailAddress(string.IsNullOrEmpty(settings.NoReplyEmailAddress) ? settings.AdminEmailAddress : settings.NoReplyEmailAddress, settings.SiteName);
            // Each address collected through AddTo becomes a To recipient.
            foreach (string to in template.To)
                message.To.Add(to);
            message.Subject = template.Subject;
            message.Body = template.HtmlBody;
            message.IsBodyHtml = true;
            return message;
        }
    }
}
