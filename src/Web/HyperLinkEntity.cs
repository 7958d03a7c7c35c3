/*
 * Holds the data for one hyperlink: its text, target address, whether it opens a new window, and
 * its tooltip. All of these are plain read/write properties with no checks.
 */
namespace DalroNia.Web
{
    /// <summary>
    /// 超链接实体
    /// </summary>
    public class HyperLinkEntity
    {
        private string text;
        /// <summary>
        /// These defaults are overwritten by the only constructor, so a null passed for navigateUrl
        /// or toolTips stays null rather than becoming empty.
        /// </summary>
        private string navigateUrl = string.Empty;
        private bool urlTargetBlank = false;
        private string toolTips = string.Empty;

        public HyperLinkEntity(string text, string navigateUrl, bool urlTargetBlank, string toolTips)
        {
            this.text = text;
            this.navigateUrl = navigateUrl;
            this.urlTargetBlank = urlTargetBlank;
            this.toolTips = toolTips;
        }

        /// <summary>
        /// 链接文字
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// 链接地址
        /// </summary>
        public string NavigateUrl
        {
            get { return navigateUrl; }
            set { navigateUrl = value; }
        }

        /// <summary>
        /// 是否在新窗口打开
        /// </summary>
        public bool UrlTargetBlank
        {
            get { return urlTargetBlank; }
            set { urlTargetBlank = value; }
        }

        /// <summary>
        /// 提示文字
        /// </summary>
        public string ToolTips
        {
            get { return toolTips; }
            set { toolTips = value; }
        }
    }
}
