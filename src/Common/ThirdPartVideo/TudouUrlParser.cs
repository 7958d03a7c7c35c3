/*
 * Reads a tudou.com video page and fills a UrlInfo from it. The page is fetched once, and the play
 * address, title, description and thumbnail all come from that one HTML string. If the fetch
 * returns nothing, no field is set, not even the media type.
 */
using System.Text.RegularExpressions;

namespace DalroNia.Common
{
    /// <summary>
    /// 土豆网视频url解释器
    /// </summary>
    public class TudouUrlParser : IUrlParser
    {

        public void ParseUrl(string url, ref UrlInfo info)
        {
            //获取视频的html
            string html = HttpCollects.GetHTMLContent(url);
            //如果不存在土豆网视频则退出
            if (string.IsNullOrEmpty(html))
                return;

            info.MediaType = MediaTypes.Video;
            info.PlayUrl = GetPlayerUrlString(html, url);
            info.Subject = HttpCollects.GetTitle(html, true);
            info.Body = HttpCollects.GetDescription(html, true);
            info.ThumbnailUrl = GetThumbnailUrlString(html,true);
        }
        
        /// <summary>
        /// 从页面html中找到视频的播放器地址
        /// </summary>
        public string GetPlayerUrlString(string html, string url)
        {
            // regex1 takes the quoted code from either the iid_code or the lid_code assignment.
            // When an iid:digits value is also present, the playlist form
            // /l/{code}/&iid={iid}/v.swf is built; otherwise the single-video form /v/{code}/v.swf
            // is used. Without a code, the page URL is returned as the play address.
            string regex1 = @"(iid_code = icode =|lid_code = lcode =)+ '(?<lcode>[a-zA-Z\d-]*)'";
            string regex2 = @"iid:(?<iid>\d+)";
            string playUrl = string.Empty;
            Regex r = new Regex(regex1, RegexOptions.IgnoreCase);
            Match m = r.Match(html);
            if (m.Success)
            {
                playUrl = m.Groups["lcode"].Value;
                r = new Regex(regex2, RegexOptions.IgnoreCase);
                m = r.Match(html);
                if (m.Success)
                    return string.Format("http://www.tudou.com/l/{0}/&iid={1}/v.swf", playUrl,m.Groups["iid"].Value);
                else
                    return string.Format("http://www.tudou.com/v/{0}/v.swf", playUrl);
            }
            else
                return url;
        }
        /// <summary>
        /// 从页面html中找到视频的缩略图
        /// </summary>
        public string GetThumbnailUrlString(string html, bool ignoreCase)
        {
            //1相关视频：pic:"http://i2.tdimg.com/001/110/324/p.jpg"----shows搜索结果/播放历史/留言：pic = 'http://i2.tdimg.com/97/718/255/p.jpg'

            string regex = @"(thumbnail = pic = '|,pic:"")?(?<thumbnail>http://i[0-9]?.tdimg.com/[0-9\/]*/[a-zA-Z].jpg)('|"")";

            // The optional prefix only allows the two quoting styles shown above. The thumbnail
            // group takes the first tdimg.com image whose digit-and-slash path ends in a
            // one-letter .jpg name such as p.jpg.
            Regex r;
            if (ignoreCase)
                r = new Regex(regex, RegexOptions.IgnoreCase);
            else
                r = new Regex(regex);
            Match m = r.Match(html);
            if (m.Success)
                return m.Groups["thumbnail"].Value;
            else return string.Empty;
        }
    }
}
