/*
 * Accepts one uploaded photo from the "Filedata" form file, checks its size and extension against
 * the gallery attachment settings, then checks that the current user may upload for the owner
 * named by "associateID". A file that passes is stored as a Photo with its category, visibility
 * and password fields. Once the photo is created, its owner's tags and the chosen club
 * commendations are linked to it through its ThreadID. The caller gets status 200 with "ok", or
 * 400 with "error" when any check fails.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Text;
using System.Web.UI;
using DalroNia.Application;
using DalroNia.Common;
using DalroNia.Gallery;
using DalroNia.Utils;
using DalroNia.Club;

namespace DalroNia.Gallery.Handlers
{
    class UploadPhotosHandler : IHttpHandler
    {
        #region IHttpHandler 成员

        /// <summary>
        /// False makes ASP.NET create a new handler instance for each request rather than pooling
        /// this one.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }

        public  void ProcessRequest(HttpContext context)
        {

             bool isOK=true;
            // 首先验证上传文件是否合法
            if (context.Request.Files["Filedata"].ContentLength > GalleryAttachmentManager.Instance().Settings.MaxAttachmentSize * 1024d)
            {
                 isOK = false;
            }
            if (!string.IsNullOrEmpty(context.Request.Files["Filedata"].FileName))
            {
                // Takes the text after the last dot, so "photo.JPG" gives "JPG"; a name with no
                // dot gives -1 + 1 = 0, so the whole name is treated as the extension.
                string fileExtension = context.Request.Files["Filedata"].FileName.Substring(context.Request.Files["Filedata"].FileName.LastIndexOf(".") + 1);
                string suffixName = GalleryAttachmentManager.Instance().Settings.Extensions;
                StringBuilder restrictExtensionsStrings = new StringBuilder();
                // The allowed list is comma-separated, and empty entries such as the one after a
                // trailing comma are skipped.
                string[] ss = suffixName.Split(new char[] { ',' });
                bool extensionOK = false;
                foreach (string restrictExtension in ss)
                {
                    if (!string.IsNullOrEmpty(restrictExtension))
                    {
                        // The comparison ignores case, so "JPG" matches an allowed "jpg".
                        if (string.Compare(restrictExtension, fileExtension, true) == 0)
                        {
                            extensionOK = true;
                        }
                    }
                }
                if (!extensionOK)
                    isOK = false;
            }
            if (isOK)
            {
                Photo post = new Photo();

                  // Convert.ToInt32 turns a missing value into 0, which the next check rejects.
                  post.OwnerUserID = Convert.ToInt32(context.Request["associateID"]);
                 List<int> tagIDs = new List<int>();
                  User currentUser = Globals.GetCurrentUser();
                  // The owner ID must be positive, a user must be signed in, that user must be the
                  // owner or a content administrator, and the owner must exist.
                  isOK = post.OwnerUserID > 0 && currentUser != null && (currentUser.UserID == post.OwnerUserID || currentUser.IsContentAdministrator) && Users.GetUser(post.OwnerUserID) != null;
                  if (isOK)
                  {
                      post.Author = Users.GetUser(post.OwnerUserID).DisplayName;
                      post.SiteCategoryID = Convert.ToInt32(context.Request["photoSiteCategoryDDL"]);
                      post.UserCategoryID = Convert.ToInt32(context.Request["photoUserCategoryDDL"]);
                      if (!string.IsNullOrEmpty(Convert.ToString(context.Request["userTags"])))
                      {
                          string[] userTagStrings = Convert.ToString(context.Request["userTags"]).Split(',');
                          if (userTagStrings != null && userTagStrings.Length > 0)
                          {
                              foreach (string tagString in userTagStrings)
                              {
                                  // Blank entries, such as those left by ", ," in the list, are
                                  // skipped, and lookup uses the trimmed name.
                                  if (!string.IsNullOrEmpty(tagString.Trim()))
                                  {
                                      UserTag userTag = PhotoTagManager.Instance().GetUserTag(tagString.Trim(), post.OwnerUserID);
                                      if (userTag == null)
                                      {
                                          UserTag tag = new UserTag();
                                          tag.UserID = post.OwnerUserID;
                                          tag.TagName = StringUtils.Trim(tagString, 8, string.Empty);
                                          tag.TagName = Formatter.ConvertPlainTextForStorage(tag.TagName, false, false);
                                          // A tag is collected only when creation returns a
                                          // positive result, so a failed creation is dropped
                                          // silently.
                                          if (PhotoTagManager.Instance().CreateUserTag(tag) > 0)
                                              tagIDs.Add(tag.TagID);
                                      }
                                      else
                                          tagIDs.Add(userTag.TagID);
                                  }
                              }
                          }
                      }
                      // A missing "ynPublic" value converts to false, so the photo is private
                      // unless the form says otherwise.
                      post.IsPublic = Convert.ToBoolean(context.Request["ynPublic"]);
                      post.Password = Convert.ToString(context.Request["passWord"]);
                      Attachment attach = new Attachment();
                      attach.ContentSize = context.Request.Files["Filedata"].ContentLength;
                      attach.ContentType = context.Request.Files["Filedata"].ContentType;
                      attach.DateCreated = DateTime.Now;
                      attach.FileName = context.Request.Files["Filedata"].FileName;
                      post.Attachment = attach;
                      // The tag links and club commendations below use post.ThreadID, so they have
                      // to run after the photo is created.
                      Photos.CreatePicture(post, context.Request.Files["Filedata"].InputStream);
                      if (tagIDs.Count > 0)
                          PhotoTagManager.Instance().UpdateUserTagsOfItem(post.ThreadID, tagIDs);
                      string clubCommends = Convert.ToString(context.Request["clubCommendCheckBox"]);
                      if (!string.IsNullOrEmpty(clubCommends))
                      {
                          List<int> clubIDs = new List<int>();
                          string[] clubCommendIDs = clubCommends.Split(',');
                          if (clubCommendIDs.Length > 0)
                          {
                              foreach (string clubIDString in clubCommendIDs)
                              {
                                  // Each comma-separated entry from the checkbox group becomes one
                                  // club ID.
                                  clubIDs.Add(Convert.ToInt32(clubIDString));
                              }
                          }
                          if (clubIDs.Count > 0)
                          {
                              foreach (int clubID in clubIDs)
                              {
                                  ClubApplicationCommend cc = new ClubApplicationCommend();
                                  cc.ThreadID = post.ThreadID;
                                  cc.AuthorUserID = post.OwnerUserID;
                                  cc.ClubID = clubID;
                                  cc.Author = post.Author;
                                  cc.Commender = post.Author;
                                  cc.CommenderUserID = post.OwnerUserID;
                                  // One commendation is created per club, with the owner recorded
                                  // as both author and commender.
                                  PhotoClubCommendManager.Instance().OperateThreadToClub(cc, DataProviderAction.Create);

                              }
                          }
                      }
                  
                  }
                   
            }
             

            // Every outcome that leaves isOK false maps to the same 400 and "error", so the client
            // cannot tell which check failed.
            context.Response.StatusCode = isOK ? 200 : 400;
            context.Response.Write(isOK ? "ok" : "error");
            context.Response.End();

        }
        #endregion
    }
}
