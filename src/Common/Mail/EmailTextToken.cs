/*
 * An immutable name/value pair that EmailTemplate.ProcessTokens uses to replace "[Name]" markers.
 */
namespace DalroNia.Common.Mail
{
    /// <summary>
    /// 邮件模板中的替换标记：模板中的 [Name] 替换为 Value
    /// </summary>
    public class EmailTextToken
    {
        private readonly string name;
        private readonly string value;

        public EmailTextToken(string name, string value)
        {
            this.name = name;
            // A null value is stored as an empty string, so the marker is removed from the text.
            this.value = value ?? string.Empty;
        }

        /// <summary>
        /// 标记名称
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// 替换的值
        /// </summary>
        public string Value
        {
            get { return value; }
        }
    }
}
