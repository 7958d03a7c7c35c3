using DalroNia.Common;

namespace DalroNia.Web
{
    /// <summary>
    /// 频道控制器基类，视图位于频道主题中
    /// </summary>
    public abstract class ChannelControllerBase : PRIBENIXControllerBase
    {
        protected ChannelControllerBase()
        {
            // Set in the constructor, so the theme category is fixed before any action runs.
            ThemeCategory = ThemeCategories.Channel;
        }

        /// <summary>
        /// 设置页面标题（标题 - 频道名称 - 站点名称）
        /// </summary>
        /// <param name="channelName">频道名称</param>
        /// <param name="text">标题</param>
        protected void SetPageTitle(string channelName, string text)
        {
            // Uses the site name from Globals.
            SetPageTitle(channelName, Globals.SiteName, text);
        }

        /// <summary>
        /// 设置页面标题（标题 - 频道名称 - 站点名称）
        /// </summary>
        /// <param name="channelName">频道名称</param>
        /// <param name="siteName">站点名称</param>
        /// <param name="text">标题</param>
        protected void SetPageTitle(string channelName, string siteName, string text)
        {
            // SetBrowserTitle takes the title first, then the channel name, then the site name.
            SetBrowserTitle(text, channelName, siteName);
        }
    }
}
