using System;
using System.Collections.Generic;

namespace DalroNia.Common.Mail
{
    /// <summary>
    /// 邮件模板：标题与内容中的 [名称] 由 ProcessTokens 替换为相应的值
    /// </summary>
    [Serializable]
    public class EmailTemplate
    {
        /// <summary>
        /// To exposes this list itself. AddTo skips null or empty addresses.
        /// </summary>
        private List<string> to = new List<string>();

        /// <summary>
        /// 标题
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 内容（HTML）
        /// </summary>
        public string HtmlBody { get; set; }

        /// <summary>
        /// 收件人地址
        /// </summary>
        public List<string> To
        {
            get { return to; }
        }

        /// <summary>
        /// 添加收件人
        /// </summary>
        public void AddTo(string email)
        {
            if (!string.IsNullOrEmpty(email))
                to.Add(email);
        }

        /// <summary>
        /// 用各个值替换标题与内容中的 [名称]
        /// </summary>
        public void ProcessTokens(List<EmailTextToken> tokens)
        {
            // Tokens apply in list order. A value containing a later token's [Name] gets replaced
            // as well. A null Subject or HtmlBody throws.
            foreach (EmailTextToken token in tokens)
            {
                // Example: name "SiteName" matches "[SiteName]" exactly, case-sensitively, at
                // every occurrence.
                string name = "[" + token.Name + "]";
                Subject = Subject.Replace(name, token.Value);
                HtmlBody = HtmlBody.Replace(name, token.Value);
            }
        }
    }
}
