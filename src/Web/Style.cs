/*
 * Server control that writes a stylesheet link tag for a resource-site URL. It writes the URL
 * plainly, or routes it through a .compress.axd handler when EnableHttpCompress is true. Render
 * emits nothing when Href resolves to empty.
 */
using DalroNia.Common;
using System;
using System.Web.UI;

namespace DalroNia.Web
{
    /// <summary>
    /// Link标签
    /// </summary>
    [ToolboxData("<{0}:Style runat=\"server\" />")]
    public class Style : Control
    {
        private const string linkFormat = @"<link rel=""stylesheet"" href=""{0}"" type=""text/css"" media=""{1}"" />";
        private const string linkCompressFormat = @"<link rel=""stylesheet"" href=""{0}.compress.axd{1}"" type=""text/css"" media=""{2}"" />";
        /// <summary>
        /// Media defaults to screen and is written verbatim into the media attribute.
        /// </summary>
        private string media = "screen";
        private int setExpireDays = 0;
        private bool enableHttpCompress = false;

        public string Media
        {
            get { return media; }
            set { media = value; }
        }

        // Properties
        private string href;
        public virtual string Href
        {
            get 
            {
                // Only root-relative, dot-relative or app-relative (~/) paths become full
                // resource-site URLs. Any other value, including an absolute http address, yields
                // an empty string and therefore no tag.
                if (href != null)
                {
                    if (href.StartsWith("/") || href.StartsWith(".") || href.StartsWith("~/"))
                        return Globals.GetFullUrlInResourceSite(href);
                }
                return string.Empty;
            }
            set { href = value; }
        }

        public int SetExpireDays
        {
            get { return setExpireDays; }
            set { setExpireDays = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(Href))
            {
                if (EnableHttpCompress)
                {
                    // The part before '?' gets .compress.axd appended and the query is kept. With
                    // SetExpireDays at 0, an href ending in a.css?v=1 becomes
                    // a.css.compress.axd?v=1.
                    string[] splitted = Href.Split('?');
                    string hrefValue = string.Empty;
                    if (splitted.Length > 1)
                        hrefValue = @"?" + splitted[1];
                    if (SetExpireDays > 0)
                    {
                        if (hrefValue.Length > 0)
                            hrefValue = "&SetExpireDays=" + SetExpireDays;
                        else
                            hrefValue = "?SetExpireDays=" + SetExpireDays;
                    }
                    writer.Write(linkCompressFormat, splitted[0], hrefValue, Media);
                }
                else
                {
                    writer.Write(linkFormat, Href, Media);
                }
            }
        }

        public bool EnableHttpCompress
        {
            get { return enableHttpCompress; }
        }
    }
}
