/*
 * Writes an RSS 2.0 feed as a string with XmlWriter. ToXml emits an optional xml-stylesheet
 * instruction, the rss root, the channel fields and then each item through WriteItem.
 * UseExternalNamespaces is read in both methods: it declares the slash and wfw prefixes on the
 * root, and it lets WriteItem add a namespaced reply count that reuses the slash prefix. Required
 * text fields that are null become empty elements, optional ones are left out, and the output has
 * no XML declaration.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace DalroNia.Rss
{
    /// <summary>
    /// RSS 2.0 文档
    /// </summary>
    public class RssDocument
    {
        /// <summary>
        /// Namespace URI for the slash prefix; the same constant serves the root declaration and
        /// the per-item comments element, so the writer resolves that element to the declared
        /// prefix.
        /// </summary>
        private const string SlashNamespace = "http://purl.org/rss/1.0/modules/slash/";
        /// <summary>
        /// Namespace URI for the wfw prefix, declared on the root when extensions are enabled.
        /// </summary>
        private const string WfwNamespace = "http://wellformedweb.org/CommentAPI/";

        /// <summary>
        /// 是否输出扩展命名空间（slash:comments、wfw:comment）
        /// </summary>
        public bool UseExternalNamespaces { get; set; }

        /// <summary>
        /// xml-stylesheet 的地址
        /// </summary>
        public string StyleSheet { get; set; }

        public RssChannel Channel { get; set; }

        /// <summary>
        /// 输出 RSS 2.0 XML
        /// </summary>
        public string ToXml()
        {
            // The writer appends into this builder; leaving the using block disposes and flushes
            // the writer, so sb is read only after the block ends.
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            // Without this, the declaration would state UTF-16, the StringWriter's encoding,
            // regardless of how the string is later sent.
            settings.OmitXmlDeclaration = true;
            using (XmlWriter writer = XmlWriter.Create(new StringWriter(sb, CultureInfo.InvariantCulture), settings))
            {
                // The processing instruction must precede the root element to form valid XML, so
                // it is written first.
                if (!string.IsNullOrEmpty(StyleSheet))
                    writer.WriteProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"" + StyleSheet + "\"");
                writer.WriteStartElement("rss");
                writer.WriteAttributeString("version", "2.0");
                if (UseExternalNamespaces)
                {
                    // Declared as xmlns attributes on the root, so nested elements in these
                    // namespaces get the short prefixes instead of repeated declarations.
                    writer.WriteAttributeString("xmlns", "slash", null, SlashNamespace);
                    writer.WriteAttributeString("xmlns", "wfw", null, WfwNamespace);
                }
                writer.WriteStartElement("channel");
                // With no Channel, the output still contains an empty channel element inside rss.
                if (Channel != null)
                {
                    // Title, link and description are written even when empty, since RSS 2.0
                    // requires all three in a channel.
                    writer.WriteElementString("title", Channel.Title ?? string.Empty);
                    writer.WriteElementString("link", Channel.Link ?? string.Empty);
                    writer.WriteElementString("description", Channel.Description ?? string.Empty);
                    if (!string.IsNullOrEmpty(Channel.Generator))
                        writer.WriteElementString("generator", Channel.Generator);
                    if (Channel.Items != null)
                    {
                        foreach (RssItem item in Channel.Items)
                            WriteItem(writer, item);
                    }
                }
                // The first call closes channel and the second closes rss.
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return sb.ToString();
        }

        private void WriteItem(XmlWriter writer, RssItem item)
        {
            writer.WriteStartElement("item");
            // Title and description are always written (empty when null); link, author and
            // comments appear only when non-empty.
            writer.WriteElementString("title", item.Title ?? string.Empty);
            if (!string.IsNullOrEmpty(item.Link))
                writer.WriteElementString("link", item.Link);
            if (!string.IsNullOrEmpty(item.Author))
                writer.WriteElementString("author", item.Author);
            // The r pattern prints the value with a literal GMT suffix and does no conversion
            // itself, so ToUniversalTime is needed first; a DateTime of unspecified kind is
            // treated as local time here.
            writer.WriteElementString("pubDate", item.PubDate.ToUniversalTime().ToString("r", CultureInfo.InvariantCulture));
            if (item.Guid != null)
            {
                writer.WriteStartElement("guid");
                // isPermaLink is written explicitly as true or false whenever a Guid object is
                // set.
                writer.WriteAttributeString("isPermaLink", item.Guid.IsPermaLink ? "true" : "false");
                writer.WriteString(item.Guid.Text ?? string.Empty);
                writer.WriteEndElement();
            }
            if (!string.IsNullOrEmpty(item.Comments))
                writer.WriteElementString("comments", item.Comments);
            writer.WriteElementString("description", item.Description ?? string.Empty);
            if (UseExternalNamespaces)
                writer.WriteElementString("comments", SlashNamespace, item.ReplyCount.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }
    }
}
