/*
 * Collects page-head content for one request (title, meta description and keywords, stylesheets,
 * RSD links and a logo URL) in a HeaderItems object stored in HttpContext.Items. The first access
 * in a request creates that object and, when the handler is a WebForms Page, registers it; each
 * registered page copies the content into its server-side head on PreRenderComplete. Settings made
 * after that event are not rendered, and outside a request every setter is ignored and LogoUrl is
 * null.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace DalroNia.Web
{
    /// <summary>
    /// 页头：控制器和页面在请求中设置标题、样式表、Meta、RSD 和 Logo，
    /// 保存在 HttpContext.Items 中，页面呈现前（PreRenderComplete）写入当前页面的 Page.Header（&lt;head runat="server"&gt;）
    /// </summary>
    public static class Header
    {
        private const string HeaderItemsKey = "DalroNia.Web.Header";

        #region 设置

        /// <summary>
        /// 设置浏览器标题
        /// </summary>
        public static void AddTitle(string title)
        {
            // Each call replaces the previous title, so the last one set before rendering wins.
            HeaderItems items = GetItems();
            if (items != null)
                items.Title = title;
        }

        /// <summary>
        /// 设置 Meta description
        /// </summary>
        public static void AddMetaDescription(string description)
        {
            HeaderItems items = GetItems();
            if (items != null)
                items.MetaDescription = description;
        }

        /// <summary>
        /// 设置 Meta keywords
        /// </summary>
        public static void AddMetaKeywords(string keywords)
        {
            HeaderItems items = GetItems();
            if (items != null)
                items.MetaKeywords = keywords;
        }

        /// <summary>
        /// 添加 RSD（Really Simple Discovery）链接
        /// </summary>
        public static void AddRSDDiscovery(string rsdUrl)
        {
            HeaderItems items = GetItems();
            // Empty addresses are skipped and each address is added at most once.
            if (items != null && !string.IsNullOrEmpty(rsdUrl) && !items.RSDUrls.Contains(rsdUrl))
                items.RSDUrls.Add(rsdUrl);
        }

        /// <summary>
        /// 添加样式表（同一地址只添加一次）
        /// </summary>
        /// <param name="url">样式表地址</param>
        /// <param name="media">媒体类型，如"screen"、"print"</param>
        /// <param name="position">放在页头已有内容之前还是之后</param>
        public static void AddStyle(string url, string media, StyleRelativePosition position)
        {
            HeaderItems items = GetItems();
            if (items == null || string.IsNullOrEmpty(url) || items.StyleUrls.Contains(url))
                return;

            // StyleUrls covers both lists, so a URL first added with First cannot later be added
            // with Last.
            items.StyleUrls.Add(url);
            HeaderStyle style = new HeaderStyle { Url = url, Media = media };
            if (position == StyleRelativePosition.First)
                items.FirstStyles.Add(style);
            else
                items.LastStyles.Add(style);
        }

        /// <summary>
        /// 设置 Logo 图片地址（主题皮肤的 Logo）
        /// </summary>
        public static void SetLogoUrl(string logoUrl)
        {
            HeaderItems items = GetItems();
            if (items != null)
                items.LogoUrl = logoUrl;
        }

        /// <summary>
        /// Logo 图片地址（母版页显示 Logo 时读取）
        /// </summary>
        public static string LogoUrl
        {
            get
            {
                HeaderItems items = GetItems();
                return items == null ? null : items.LogoUrl;
            }
        }

        #endregion

        #region 呈现

        /// <summary>
        /// 登记当前请求中要呈现的页面：页面呈现前把页头内容写入其 Page.Header
        /// </summary>
        internal static void RegisterPage(Page page)
        {
            HeaderItems items = GetItems();
            // Each page is hooked once; the handler captures this request's items, so setter calls
            // made before the page's PreRenderComplete still reach it.
            if (items == null || page == null || items.Pages.Contains(page))
                return;

            items.Pages.Add(page);
            page.PreRenderComplete += delegate { Render(page, items); };
        }

        private static HeaderItems GetItems()
        {
            HttpContext context = HttpContext.Current;
            if (context == null)
                return null;

            HeaderItems items = context.Items[HeaderItemsKey] as HeaderItems;
            if (items == null)
            {
                items = new HeaderItems();
                context.Items[HeaderItemsKey] = items;

                //WebForms 页面（非 MVC 视图）即当前处理程序
                Page page = context.Handler as Page;
                if (page != null)
                    RegisterPage(page);
            }
            return items;
        }

        private static void Render(Page page, HeaderItems items)
        {
            HtmlHead head = page.Header;
            // A page without a server-side head has no Header, and nothing is rendered into it.
            if (head == null)
                return;

            // Empty values leave the page's own title alone and add no meta tag.
            if (!string.IsNullOrEmpty(items.Title))
                page.Title = items.Title;

            if (!string.IsNullOrEmpty(items.MetaDescription))
                head.Controls.Add(new HtmlMeta { Name = "description", Content = items.MetaDescription });
            if (!string.IsNullOrEmpty(items.MetaKeywords))
                head.Controls.Add(new HtmlMeta { Name = "keywords", Content = items.MetaKeywords });

            // Inserting at index i keeps the First styles in their added order ahead of existing
            // head controls: [a, b] before [x] gives [a, b, x].
            for (int i = 0; i < items.FirstStyles.Count; i++)
                head.Controls.AddAt(i, CreateLink("stylesheet", "text/css", items.FirstStyles[i].Url, items.FirstStyles[i].Media, null));
            // Last styles, then RSD links, are appended after the head's existing controls and the
            // meta tags.
            foreach (HeaderStyle style in items.LastStyles)
                head.Controls.Add(CreateLink("stylesheet", "text/css", style.Url, style.Media, null));

            foreach (string rsdUrl in items.RSDUrls)
                head.Controls.Add(CreateLink("EditURI", "application/rsd+xml", rsdUrl, null, "RSD"));
        }

        private static HtmlLink CreateLink(string rel, string type, string href, string media, string title)
        {
            HtmlLink link = new HtmlLink();
            link.Href = href;
            link.Attributes["rel"] = rel;
            link.Attributes["type"] = type;
            if (!string.IsNullOrEmpty(media))
                link.Attributes["media"] = media;
            if (!string.IsNullOrEmpty(title))
                link.Attributes["title"] = title;
            return link;
        }

        #endregion

        /// <summary>
        /// 一次请求中的页头内容
        /// </summary>
        private class HeaderItems
        {
            public string Title;
            public string MetaDescription;
            public string MetaKeywords;
            public string LogoUrl;
            /// <summary>
            /// RSDUrls and StyleUrls also serve as the duplicate checks for their setters.
            /// </summary>
            public readonly List<string> RSDUrls = new List<string>();
            public readonly List<string> StyleUrls = new List<string>();
            public readonly List<HeaderStyle> FirstStyles = new List<HeaderStyle>();
            public readonly List<HeaderStyle> LastStyles = new List<HeaderStyle>();
            /// <summary>
            /// Pages already hooked, so RegisterPage never attaches a second render to the same
            /// page.
            /// </summary>
            public readonly List<Page> Pages = new List<Page>();
        }

        private class HeaderStyle
        {
            public string Url;
            public string Media;
        }
    }
}
