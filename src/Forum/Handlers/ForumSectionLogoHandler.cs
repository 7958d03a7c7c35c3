/*
 * Serves the logo image of the forum section given by the sectionID query value. It answers 304
 * when caching is allowed and the client copy is current; otherwise it sends the file with
 * TransmitFile for local paths or by a chunked copy from its stream. The enableCaching flag, true
 * by default, chooses between private cache headers keyed on the photo's modification time and an
 * already expired response.
 */
using System;
using System.Web;
using DalroNia.Utils;
using DalroNia.Common;
using DalroNia.Common.Handlers;
using DalroNia.Web;

namespace DalroNia.Forum.Handlers
{
    /// <summary>
    /// 显示论坛板块Logo的Http处理程序
    /// </summary>
    public class ForumSectionLogoHandler : DownloadFileHandlerBase
    {
        /// <summary>
        /// 处理 HTTP 请求
        /// </summary>
        /// <param name="context"></param>
        public override void ProcessRequest(HttpContext context)
        {
            int sectionID = context.Request.QueryString.GetInt("sectionID", -1);
            bool enableCaching = context.Request.QueryString.GetBool("enableCaching", true);
            if (sectionID <= 0)
            {
                WebUtils.Return404(context);
                return;
            }
            // When a section has no photo, nothing is written, and the response ends empty apart
            // from the cache settings below.
            IFile photo = ForumSections.GetSectionPhoto(sectionID);
            if (photo != null)
            {
                DateTime lastModified = photo.LastModified.ToUniversalTime();

                if (enableCaching && IsCacheOK(context, lastModified))
                {
                    WebUtils.Return304(context);
                    return;
                }

                // The content type is always image/jpeg, whatever format the stored file has.
                context.Response.ContentType = "image/jpeg";

                FileSystemFile sysFile = photo as FileSystemFile;
                if (sysFile != null && !sysFile.FullLocalPath.StartsWith(@"\"))
                {
                    context.Response.TransmitFile(sysFile.FullLocalPath);
                }
                else //自定义IFile或远程文件服务器
                {
                    context.Response.AddHeader("Content-Length", photo.ContentLength.ToString("0"));

                    using (System.IO.Stream inputStream = photo.OpenReadStream())
                    {
                        if (inputStream == null)
                        {
                            WebUtils.Return404(context);
                            return;
                        }

                        // The buffer is the smaller of BufferLength and ContentLength, so it never
                        // exceeds the photo's size.
                        int chunkSize = photo.ContentLength > BufferLength ? BufferLength : photo.ContentLength;
                        byte[] buffer = new byte[chunkSize];
                        int length;

                        while ((length = inputStream.Read(buffer, 0, chunkSize)) > 0)
                        {
                            if (!context.Response.IsClientConnected)
                            {
                                break;
                            }

                            context.Response.OutputStream.Write(buffer, 0, length);
                        }

                        // The stream is closed before flushing; the using block then disposes it a
                        // second time on exit.
                        inputStream.Close();
                        inputStream.Dispose();

                        context.Response.OutputStream.Flush();
                        context.Response.Flush();
                    }
                }


                if (enableCaching)
                {
                    context.Response.Cache.SetCacheability(HttpCacheability.Private);
                    context.Response.Cache.SetLastModified(lastModified);
                    // The ETag is the tick count of the UTC modification time, so it changes
                    // whenever the photo's LastModified changes.
                    context.Response.Cache.SetETag(lastModified.Ticks.ToString());
                    context.Response.Cache.SetAllowResponseInBrowserHistory(true);
                    context.Response.Cache.SetValidUntilExpires(true);
                }
                else
                {
                    // An expiry date a month in the past makes clients treat the logo as stale at
                    // once.
                    context.Response.Cache.SetExpires(DateTime.Now.AddMonths(-1));
                }
            }

            context.Response.Cache.VaryByParams["sectionID"] = true;
            context.Response.Cache.VaryByParams["enableCaching"] = true;

            context.Response.End();
        }

    }
}
