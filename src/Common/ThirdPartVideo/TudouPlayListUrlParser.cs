/*
 * Turns a tudou.com playlist URL into a UrlInfo. ParseUrl sets the play address first, then
 * fetches the page for its title and description and works out a thumbnail. A URL carrying only
 * lid is resolved by scanning the page for a /l/ player link. A URL with lid, iid and cid is
 * mapped straight to an outside-player SWF built from the iid. Thumbnails follow the same split,
 * and any URL of neither shape is kept as the play address and gets an empty thumbnail.
 */
using System.Text.RegularExpressions;

namespace DalroNia.Common
{
    /// <summary>
    /// 土豆网视频url解释器
    /// </summary>
    public class TudouPlayListUrlParser : IUrlParser
    {

        public void ParseUrl(string url, ref UrlInfo info)
        {
            // PlayUrl and MediaType are set before the page fetch, so they stay set even when the
            // fetch fails and the method returns early. For a lid-only URL the same page is
            // downloaded three times in all: here for the player link, below for title and
            // description, and again for the thumbnail.
            info.PlayUrl = GetPlayerUrlString(url);
            info.MediaType = MediaTypes.Video;
            string html = HttpCollects.GetHTMLContent(url);
            //如果不存在土豆网视频则退出
            if (string.IsNullOrEmpty(html))
                return;

            info.Subject = HttpCollects.GetTitle(html, true);
            info.Body = HttpCollects.GetDescription(html, true);

            //获取缩略图
            info.ThumbnailUrl = GetThumbnailUrlString(url, true);
            
        }

        /// <summary>
        /// 获取播放器地址
        /// </summary>
        public string GetPlayerUrlString(string url)
        {
            // The outer pattern accepts either playlist shape, and the inner patterns then decide
            // which one matched.
            string customized_regex = @"^http://www.tudou.com/playlist/playindex.do\?lid=(\d+|\d+&iid=\d+&cid=\d+)$";
            Regex r = new Regex(customized_regex, RegexOptions.IgnoreCase);
            Match m = r.Match(url);
            if (m.Success)
            {
                string customized_regex2 = @"^http://www.tudou.com/playlist/playindex.do\?lid=\d+$";
                r = new Regex(customized_regex2, RegexOptions.IgnoreCase);
                m = r.Match(url);
                if (m.Success)
                {
                    // A lid-only playlist has no iid to build from, so the player link has to be
                    // found in the page itself.
                    string flvUrl = GetHtmlPlayerUrlString(url,true);
                    if (string.IsNullOrEmpty(flvUrl))
                    {
                        // With no player link found, or no page fetched, the playlist URL itself
                        // is used as the play address.
                        return url;
                    }
                    else
                    {
                        return flvUrl;
                    }
                }
                else
                {
                    string customized_regex3 = @"^http://www.tudou.com/playlist/playindex.do\?lid=\d+&iid=(?<getcontent>\d+)&cid=\d+$";
                    r = new Regex(customized_regex3, RegexOptions.IgnoreCase);
                    m = r.Match(url);
                    if (m.Success)
                    {
                        // The iid is placed into the outside-player address. For example,
                        // lid=5&iid=12345&cid=9 gives player_outside.swf?iid=12345 with the fixed
                        // skin parameter.
                        return string.Format("http://www.tudou.com/player/outside/player_outside.swf?iid={0}&default_skin=http://js.tudouui.com/bin/player2/outside/Skin_outside_17.swf",m.Groups["getcontent"].Value);
                    }
                    else
                    {
                        return url;
                    }
                }
            }
            else
            {
                //其他地址则直接返回
                return url;
            }
        }
        /// <summary>
        /// 从页面html中找到视频的播放器地址
        /// </summary>
        public string GetHtmlPlayerUrlString(string url, bool ignoreCase)
        {
            //获取视频的html
            string html = HttpCollects.GetHTMLContent(url);
            // An empty result tells GetPlayerUrlString to fall back to the original URL.
            if (string.IsNullOrEmpty(html))
                return string.Empty;

            string playerRegex = @"http://www.tudou.com/l/(?<getcontent>[a-zA-Z\d-_]+)";
            Regex r;
            if (ignoreCase)
            {
                r = new Regex(playerRegex, RegexOptions.IgnoreCase);
            }
            else
            {
                r = new Regex(playerRegex);
            }            
            Match m = r.Match(html);
            if (m.Success)
            {
                // Only the first /l/ code found in the page is used, and it is rebuilt into a bare
                // /l/{code} address. ignoreCase affects only the matching.
                return string.Format("http://www.tudou.com/l/{0}",m.Groups["getcontent"].Value);
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// 获取视频预览图地址
        /// </summary>
        public string GetThumbnailUrlString(string url, bool ignoreCase)
        {
            // These are the same two URL shapes that GetPlayerUrlString tells apart.
            string customized_regex = @"^http://www.tudou.com/playlist/playindex.do\?lid=\d+$";
            string customized_regex2 = @"^http://www.tudou.com/playlist/playindex.do\?lid=\d+&iid=(?<getiid>\d+)&cid=\d+$";
            Regex r;
            if (ignoreCase)
            {
                r = new Regex(customized_regex, RegexOptions.IgnoreCase);
            }
            else
            {
                r = new Regex(customized_regex);
            }
            Match m = r.Match(url);
            if (m.Success)
            {
                // For a lid-only URL, the first image under the data/imgs/i path in the page is
                // taken as the thumbnail.
                string customized_regex3 = @"http://i01.img.tudou.com/data/imgs/i/(?<getcontent>[a-zA-Z\d/]+).jpg";
                if (ignoreCase)
                {
                    r = new Regex(customized_regex3, RegexOptions.IgnoreCase);
                }
                else
                {
                    r = new Regex(customized_regex3);
                } 
                string html = HttpCollects.GetHTMLContent(url);
                m = r.Match(html);
                if (m.Success)
                {
                    return string.Format("http://i01.img.tudou.com/data/imgs/i/{0}.jpg", m.Groups["getcontent"].Value);
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                if (ignoreCase)
                {
                    r = new Regex(customized_regex2, RegexOptions.IgnoreCase);
                }
                else
                {
                    r = new Regex(customized_regex2);
                }
                m = r.Match(url);
                if (m.Success)
                {

                    string iid = m.Groups["getiid"].Value;
                    // The iid is padded to nine digits and split into three-digit folders. For
                    // example, iid 1234567 becomes 001234567, then 001/234/567, which gives
                    // .../imgs/i/001/234/567/p.jpg.
                    string newiid = iid.PadLeft(9, '0');
                    string str_i = newiid.Substring(0, 3) + "/" + newiid.Substring(3, 3) + "/" + newiid.Substring(6, 3);
                    return string.Format("http://i01.img.tudou.com/data/imgs/i/{0}/p.jpg", str_i);
                }
                else
                {
                    return string.Empty;
                }
            }
        }
    }
}
