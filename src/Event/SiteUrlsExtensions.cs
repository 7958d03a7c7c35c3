/*
 * Builds application-relative URLs for event pages and event photos and resolves each one through
 * WebUtils.ResolveUrl. The two page links choose their path form from SiteUrls.IISVersion. The
 * photo image link always points at the same handler.
 */
using System;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.Event
{
    /// <summary>
    /// 活动的URL（活动 ~/Event/ShowEvent/{eventID}，活动照片 ~/Event/ShowEventPhoto/{attachmentID}）
    /// </summary>
    public static class SiteUrlsExtensions
    {
        /// <summary>
        /// 显示活动
        /// </summary>
        public static string ShowEvent(this SiteUrls siteUrls, int eventID)
        {
            // IIS 7 and later serve the extensionless path. Older versions route through
            // Event.aspx as path info, so eventID 42 gives ~/Event.aspx/ShowEvent/42 before it is
            // resolved.
            if (siteUrls.IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/Event/ShowEvent/{0}", eventID));
            else
                return WebUtils.ResolveUrl(String.Format("~/Event.aspx/ShowEvent/{0}", eventID));
        }

        /// <summary>
        /// 显示活动照片
        /// </summary>
        public static string ShowEventPhoto(this SiteUrls siteUrls, int attachmentID)
        {
            if (siteUrls.IISVersion >= 7)
                return WebUtils.ResolveUrl(String.Format("~/Event/ShowEventPhoto/{0}", attachmentID));
            else
                return WebUtils.ResolveUrl(String.Format("~/Event.aspx/ShowEventPhoto/{0}", attachmentID));
        }

        /// <summary>
        /// 活动照片的图片地址
        /// </summary>
        public static string EventPhotoUrl(this SiteUrls siteUrls, int attachmentID, EventPhotoTypes photoType)
        {
            // There is no IIS check because the .ashx handler has the same address on every
            // version. String.Format writes the enum in its string form, not as a number.
            return WebUtils.ResolveUrl(String.Format("~/Services/Event/EventPhoto.ashx?AttachmentID={0}&PhotoType={1}", attachmentID, photoType));
        }
    }
}
