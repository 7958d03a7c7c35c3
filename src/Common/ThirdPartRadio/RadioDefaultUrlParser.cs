/*
 * Fills a UrlInfo for a radio link. When the text after the last dot is one of the configured
 * radio extensions, the URL itself becomes the play address and its decoded file name becomes the
 * subject. Otherwise the page is read up to its head and its title and description are copied in.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalroNia.Common
{
    /// <summary>
    /// 广播标准url解释器
    /// </summary>
    public class RadioDefaultUrlParser:IUrlParser
    {
        #region IUrlParser 成员

        public void ParseUrl(string url, ref UrlInfo info)
        {
            // A trailing slash is dropped first so that the extension and file name come from the
            // last path segment.
            if (url.EndsWith("/"))
                url = url.Remove(url.Length - 1, 1);
            string extend = url.Substring(url.LastIndexOf('.') + 1).Trim().ToLower();
            ////对文件类型的广播进行处理
            if (PRIBENIXConfig.Instance().RadioExtensions.Contains(extend))
            {
                info.MediaType = MediaTypes.Radio;
                // For a URL ending in /Morning%20News.mp3, the part between the last slash and the
                // last dot decodes to the subject "Morning News".
                info.Subject = Utils.WebUtils.UrlDecode(url.Remove(url.LastIndexOf('.')).Substring(url.LastIndexOf('/') + 1));
                info.PlayUrl = url;
            }
            else
            {
                string html = HttpCollects.GetHTMLContent(url, "</head>");
                //如果获取不到页面内容则退出
                if (string.IsNullOrEmpty(html))
                    return;
                info.Subject = HttpCollects.GetTitle(html, true);
                info.Body = HttpCollects.GetDescription(html, true);
            }
        }
        #endregion
    }
}
