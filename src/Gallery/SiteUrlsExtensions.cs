/*
 * Builds gallery links as extension methods on SiteUrls, resolving each app-relative "~/" path
 * through WebUtils.ResolveUrl. ShowPicture, ChannelPhotoHome and GalleryRss pick the URL form from
 * siteUrls.IISVersion. PictureUrl uses one form for every IIS version.
 */
using System;

using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.Gallery
{
    /// <summary>
    /// 相册的链接
    /// </summary>
    public static class SiteUrlsExtensions
    {
        /// <summary>
        /// 照片页
        /// </summary>
        public static string ShowPicture(this SiteUrls siteUrls, string userName, int threadID)
        {
            // On IIS 7 or later the route has no extension. Older versions route the same path
            // through Photo.aspx and pass the rest as path info. For example, userName "x" and
            // threadID 5 give "~/u/x/Photo/ShowPhoto/5" or "~/u/x/Photo.aspx/ShowPhoto/5".
            if (siteUrls.IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Photo/ShowPhoto/{1}", userName, threadID));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Photo.aspx/ShowPhoto/{1}", userName, threadID));
        }

        /// <summary>
        /// 相册频道首页
        /// </summary>
        public static string ChannelPhotoHome(this SiteUrls siteUrls)
        {
            if (siteUrls.IISVersion >= 7)
                return WebUtils.ResolveUrl("~/Photo");
            else
                return WebUtils.ResolveUrl("~/Photo.aspx");
        }

        /// <summary>
        /// 用户相册的 RSS
        /// </summary>
        public static string GalleryRss(this SiteUrls siteUrls, string userName)
        {
            if (siteUrls.IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Photo/Rss", userName));
            else
                return WebUtils.ResolveUrl(String.Format("~/u/{0}/Photo.aspx/Rss", userName));
        }

        /// <summary>
        /// 某尺寸的照片图片(由 GalleryPictureHandler 输出)
        /// </summary>
        public static string PictureUrl(this SiteUrls siteUrls, int threadID, GalleryImageType imageType)
        {
            // The enum value is formatted by name into the query string, so the image handler must
            // parse it back by that name.
            return WebUtils.ResolveUrl(String.Format("~/Services/Gallery/Picture.ashx?ThreadID={0}&ImageType={1}", threadID, imageType));
        }
    }
}
