/*
 * Serves forum attachment downloads over HTTP. A request passes an optional referrer check and an
 * attachment lookup by the AttachmentID query value; non-image attachments also go through section
 * and permission checks and download counting. The handler then answers 304 when the client cache
 * is current, or sends the file with TransmitFile for local paths or in buffered chunks from the
 * attachment's own read stream. Any failed lookup or permission check ends in a 404.
 */
namespace DalroNia.Forum.Handlers
{
    using System;
    using System.Web;
    using DalroNia.Utils;
    using DalroNia.Common;
    using DalroNia.Club;
    using DalroNia.Web;
    using DalroNia.Configuration;

    public class AttachmentHandler:DalroNia.Common.Handlers.DownloadFileHandlerBase
    {
        public override void ProcessRequest(HttpContext context)
        {
            // With anti-leech enabled, a disallowed referrer gets a placeholder image instead of
            // the file, and Redirect with true ends the response.
            if (PRIBENIXConfig.Instance().EnableAntiLeech && !Globals.IsAllowableReferrer(context.Request))
            {
                context.Response.Redirect(Globals.GetFullUrlInResourceSite("~/Themes/Shared/Styles/Images/anti-Leech.gif"), true);
                return;
            }
            int attachmentID = context.Request.QueryString.Get<int>("AttachmentID", -1);
            if (attachmentID <= 0)
            {
                WebUtils.Return404(context);
                return;
            }

            ForumAttachment attachment = ForumAttachmentManager.Instance().GetAttachment(attachmentID, true);
            if (attachment == null)
            {
                WebUtils.Return404(context);
                return;
            }

            // Images skip every permission, price and counter step below and go straight to
            // caching and delivery.
            if(!attachment.IsImage)
            {
                // The attachment's OwnerID is used as the section ID.
                ForumSection section = ForumSections.GetSection(attachment.OwnerID, false);
                if(section == null)
                {
                    WebUtils.Return404(context);
                    return;
                }

                User user = DalroNia.Common.Globals.GetCurrentUser();
                ForumSectionGroup group = ForumSectionGroups.GetGroup(section.GroupID, true);

                // A missing group throws an exception rather than returning 404.
                if (group == null)
                {
                    throw new PRIBENIXException(string.Format("ID为:{0}板块组不存在！", section.GroupID));
                }

                // Club attachments are checked only against the club download permission, so the
                // price check in the other branch does not apply to them.
                if (group.PresentAreaID == PresentAreaIDs.Instance().ClubDomain())
                {
                    if (!ClubPermission.Validate(ClubID2ClubNameDictionary.GetClubDomainName(group.OwnerID), user, PermissionItemKeys.Instance().DownClubForumAttachment()))
                    {
                        WebUtils.Return404(context);
                        return;
                    }
                }
                else
                {
                    if (!DalroNia.Forum.ForumPermission.Validate(section, user, PermissionItemKeys.Instance().DownloadForumAttachment()))
                    {
                        WebUtils.Return404(context);
                        return;
                    }

                    // A priced attachment the user has not paid for is still served to its
                    // uploader, or to anyone who may edit posts in the section. An anonymous user
                    // always gets a 404 here.
                    if (attachment.Price > 0 && (user == null || !ForumAttachmentManager.Instance().IsPayOut(attachment.AttachmentID, user.UserID)))
                    {
                        if(user == null || (attachment.UserID != user.UserID && !ForumPermission.Validate(section, user, PermissionItemKeys.Instance().EditForumPost())))
                        {
                            WebUtils.Return404(context);
                            return;
                        }

                    }
                }


                // Anonymous requests flagged as multi-threaded downloads are served but not
                // counted or recorded. Signed-in users are always counted.
                if (user != null || !ForumThreads.IsMultiThreadedDownload(attachmentID))
                {
                    CounterFactory.IncreaseCount<ForumAttachmentCounter>(IncreasableCountTypes.AttachmentDownloadCount, attachmentID);
                    ForumThreads.CreateForumDownLoadRecord(attachmentID);

                }
            }
                

            DateTime lastModified = attachment.DateCreated.ToUniversalTime();

            //如果是下载附件且启用缓存的话，如果是浏览器是从缓存提取，那就认为认证用户有权下载附件（在浏览图片的处理程序中有论坛板块权限判断）
            //而客户端的缓存会将"If-Modified-Since"标头包括在所有子请求中，这样即使Http请求包括该标头但也应当继续处理，以避免有用户可以通过先下载后盗链的问题
            //这种做只对没有盗链预防的情况下有效（没有启用盗链预防，那么用户可以转储补丁，而启用了盗链预防的话就可以避免这样发生）
            if (IsCacheOK(context, lastModified))
            {
                WebUtils.Return304(context);
                return;
            }

            SetResponsesDetails(context, attachment.ContentType.ToLower(), attachment.FriendlyFileName, lastModified);

            var fileSysFile = attachment.File as FileSystemFile;
            // Paths starting with a backslash, such as UNC shares, go through the streaming branch
            // instead of TransmitFile.
            if (fileSysFile != null && !fileSysFile.FullLocalPath.StartsWith(@"\"))
            {
                context.Response.TransmitFile(fileSysFile.FullLocalPath);
            }
            else //自定义IFile或远程文件服务器
            {
                context.Response.AddHeader("Content-Length", attachment.ContentSize.ToString("0"));
                try
                {
                    using (var inputStream = attachment.OpenReadStream())
                    {
                        if (inputStream == null)
                        {
                            WebUtils.Return404(context);
                            return;
                        }

                        // The buffer is the smaller of BufferLength and the file size, so a 3 KB
                        // file with a larger BufferLength uses a 3 KB buffer. A zero-size file
                        // gives a zero-length buffer, and the loop ends at once.
                        int chunkSize = attachment.ContentSize > BufferLength ? BufferLength : (int)attachment.ContentSize;
                        byte[] buffer = new byte[chunkSize];
                        int length;

                        while ((length = inputStream.Read(buffer, 0, chunkSize)) > 0)
                        {
                            // Stops reading when the client disconnects, leaving the rest of the
                            // file unsent.
                            if (!context.Response.IsClientConnected)
                            {
                                break;
                            }

                            context.Response.OutputStream.Write(buffer, 0, length);
                        }


                        context.Response.OutputStream.Flush();
                        context.Response.Flush();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while reading or writing redirects to the error page, passing
                    // the exception text.
                    context.Response.Redirect(SiteUrls.Instance().Error(ex.ToString()),true);
                    return;
                }
                
            }

            // Output caching is keyed on AttachmentID, so different attachments are never served
            // from one cached entry.
            context.Response.Cache.VaryByParams["AttachmentID"] = true;

            context.Response.End();
        }
    }
}
