/*
 * Moves resource files from an older folder layout into a new tree of folders built from padded
 * IDs, converting one resource kind per HTTP request and writing a plain-text summary back. The
 * restype query value picks a Convert*Resource routine. Each routine either scans the old folder
 * on disk or pages through old database rows in ID ranges, and hands every item to a matching
 * *Detail method. That method builds the new path through MakeDirectory, moves the file, and for
 * some kinds writes to the new database. The routines tally the returned true/false results into
 * success and failure counts, and several finish by pruning emptied folders with
 * DeleteNullDirectory.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Web;
using System.Configuration;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using System.Data.SqlClient;
using System.IO;

using DalroNia.Common;
using DalroNia.Utils;

using log4net;

namespace DalroNia.Web.ConvertResource
{
    using File = System.IO.File;
    /// <summary>
    /// 将旧版本的资源文件转换到新的目录结构
    /// </summary>
    public class ConvertHandle : IHttpHandler
    {

        #region 字段定义
        /// <summary>
        /// Created lazily by GetOldConnection and shared by every old-database query in the
        /// request. GetOldResourceCount opens and closes it per call, while the paging loops close
        /// it after each batch's reader is done.
        /// </summary>
        SqlConnection oldConnection = null;
        /// <summary>
        /// Created lazily by GetNewConnection; SetNewResource opens it when closed and closes it
        /// again after each statement.
        /// </summary>
        SqlConnection newConnection = null;

        /// <summary>
        /// Every per-item failure is written here with its source and target paths or the exception
        /// message. The response only carries counts, so this log is where individual failures can
        /// be traced.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("ConvertResourceLogger");
        /// <summary>
        /// Width of each ID range fetched per query, not a row count. Batches cover (0,100],
        /// (100,200] and so on, so gaps in the IDs make a batch return fewer than 100 rows.
        /// </summary>
        int resCountPerDeal = 100; //每次处理的记录数
        #endregion

        public void ProcessRequest(HttpContext context)
        {
            // A missing restype becomes an empty string, and any value is lowercased, so "Photo"
            // and "PHOTO" both reach the photo case.
            string fileType = context.Request.QueryString["restype"];

            if (fileType == null)
                fileType = string.Empty;
            else
                fileType = fileType.ToLower();


            string resultHtml = string.Empty;
            // A value that matches no case leaves resultHtml empty. No conversion runs and the
            // response body is empty.
            switch (fileType)
            {
                case "blog":
                    resultHtml = ConvertBlogResource();
                    break;
                case "forum":
                    resultHtml = ConvertForumResource();
                    break;
                case "photo":
                    resultHtml = ConvertPhotoResource();
                    break;
                case "file":
                    resultHtml = ConvertFileResource();
                    break;
                case "eventlogo":
                    resultHtml = ConvertEventLogo();
                    break;
                case "eventphoto":
                    resultHtml = ConvertEventPhoto();
                    break;
                case "avatar":
                    resultHtml = ConvertAvatarResource();
                    break;
                case "club":
                    resultHtml = ConvertClubResource();
                    break;
                case "link":
                    resultHtml = ConvertFriendlyLinkResource();
                    break;
            }

            // Each routine's summary starts with (V) when a run finished, or (X) for a kind that
            // is not converted, followed by its totals.
            context.Response.ContentType = "text/plain";
            context.Response.Write(resultHtml);
        }

        #region 转换博客资源
        /// <summary>
        /// Returns only the (X) message; no files or database rows are touched for this kind.
        /// </summary>
        private string ConvertBlogResource()
        {
            string result = string.Empty;

            result = "(X)博客附件转换没有完成.";

            return result;
        }
        #endregion

        #region 转换论坛资源

        #region ConvertForumResource
        /// <summary>
        /// Disk-driven conversion: every file under the old forum root, at any depth, is offered to
        /// ConvertForumDetail. Files that method skips (null) are left out of the totals.
        /// </summary>
        private string ConvertForumResource()
        {
            string result = string.Empty;

            int countAll = 0;
            int countSuccess = 0;
            int countFailed = 0;

            string oldResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["oldForumResPath"]);

            string[] files = Directory.GetFiles(oldResPath, "*.*", SearchOption.AllDirectories);

            // This first value only bounds the loop; it is replaced further down by the number of
            // files actually attempted.
            countAll = files.Length;

            for (int i = 0; i < countAll; i++)
            {
                // The three-way result keeps files at an unexpected depth from counting as either
                // a success or a failure.
                bool? bRet = ConvertForumDetail(oldResPath, files[i]);

                if (bRet != null)
                {
                    if (bRet == true)
                        countSuccess++;
                    else
                        countFailed++;
                }
            }

            // Runs after all moves so that folders emptied by the moves can be removed.
            DeleteNullDirectory(oldResPath);

            // Example: 10 files found, 2 at the wrong depth, 7 moved and 1 failed gives a total of
            // 8, not 10.
            countAll = countSuccess + countFailed;

            result = string.Format("(V)论坛附件转换完成.总共{0}个,完成{1}个,失败{2}个.", countAll, countSuccess, countFailed);

            return result;
        }
        #endregion

        #region ConvertForumDetail
        /// <summary>
        /// Returns true when the file was moved, false when the target already exists or anything
        /// throws, and null when the relative path does not have exactly three segments.
        /// </summary>
        private bool? ConvertForumDetail(string resPath, string fileName)
        {
            bool? bRet = true;
            string oldFile = fileName;
            try
            {
                //标识:去掉根目录后的相对路径
                string pathIdentity = fileName.Substring(resPath.Length);
                //目录结构的形式如 :50\322301\20090217021159200.Jpeg
                string[] dirs = pathIdentity.Split(Path.DirectorySeparatorChar);
                // Tracing the layout above: "50\322301\20090217021159200.Jpeg" splits into three
                // parts. dirs[1] = "322301" becomes the ID and dirs[2] is the file name; the first
                // segment is not used. A path with a different number of segments returns null.
                if (dirs.Length == 3)
                {
                    // A non-numeric segment makes Convert.ToInt32 throw, and the catch below turns
                    // that into false.
                    int forumSectionID = Convert.ToInt32(dirs[1]);
                    string oldFileName = dirs[2];

                    string newResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["newForumResPath"]);
                    // The ID is padded to 12 digits. For example, 322301 becomes "000000322301",
                    // split into 000/000/322/301 by MakeDirectory, and that folder is created
                    // under the new forum root if it is missing.
                    string targetPath = Path.Combine(newResPath, MakeDirectory(forumSectionID, 12));
                    if (!Directory.Exists(targetPath))
                    {
                        Directory.CreateDirectory(targetPath);
                    }
                    // The file keeps its original name in the new folder.
                    string newFileName = oldFileName;
                    targetPath = Path.Combine(targetPath, newFileName);

                    // Existing targets are never overwritten. In that case the source stays in the
                    // old folder, the clash is logged and the file counts as failed.
                    if (!File.Exists(targetPath))
                    {
                        FileInfo oInfo = new FileInfo(oldFile);
                        if ((oInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            oInfo.Attributes |= FileAttributes.Normal;
                        }
                        // The move removes the source, so running the conversion again will not
                        // see files already moved.
                        File.Move(oldFile, targetPath);
                    }
                    else
                    {
                        log.ErrorFormat("目标文件{0}已经存在,没有将源文件{1}进行转换.", targetPath, oldFile);
                        bRet = false;
                    }
                }
                else //为空代表本行对文件未作任何操作,不需要统计
                    bRet = null;
            }
            catch (Exception e)
            {
                // Covers parse errors, access errors and anything else thrown above; only the
                // message is logged.
                log.ErrorFormat("由于不可知的原因,文件{0}未能转换成功,具体错误信息为:{1}.", fileName, e.Message);
                bRet = false;
            }
            return bRet;
        }
        #endregion

        #endregion

        #region 转换相册资源

        #region ConvertPhotoResource
        /// <summary>
        /// Database-driven conversion of gallery attachments: it pages through local attachments
        /// (IsRemote=0) by AttachmentID and joins each one to its post to get the ThreadID used for
        /// the new folder.
        /// </summary>
        private string ConvertPhotoResource()
        {
            string result = string.Empty;

            int countSuccess = 0;
            int countFailed = 0;

            //查出附件的总数
            string countSql = @"SELECT {0} FROM wl_GalleryPostAttachments A JOIN wl_GalleryPosts P ON A.PostID= P.PostID WHERE {1}";
            // The template takes the select list as {0} and the filter as {1}. MAX(AttachmentID)
            // sets how far the paging loop must reach.
            string resSql = string.Format(countSql, "MAX(A.AttachmentID)", "1=1");
            // On an empty table MAX returns NULL, which GetOldResourceCount turns into 0, so no
            // batches run.
            int maxID = GetOldResourceCount(resSql);

            resSql = string.Format(countSql, "COUNT(*)", "1=1");
            int allCount = GetOldResourceCount(resSql);


            // The number of batches is maxID divided by the batch width, rounded up. For example,
            // maxID 250 gives 2 with remainder 50, so 3 batches covering (0,100], (100,200] and
            // (200,300].
            int recLearnTimes = maxID / resCountPerDeal;
            if ((maxID % resCountPerDeal) > 0)
                recLearnTimes++;

            //分段取出资源并逐一转换
            for (int i = 0; i < recLearnTimes; i++)
            {
                // The lower bound is exclusive and the upper bound inclusive, so each ID falls in
                // exactly one batch.
                string whereStr = string.Format("A.AttachmentID>{0} AND A.AttachmentID<={1} AND A.IsRemote=0", resCountPerDeal * i, resCountPerDeal * (i + 1));

                string resourceSql = string.Format(countSql, "A.AttachmentID,A.PostID,A.SectionID,A.FileName,P.ThreadID", whereStr);
                IDbConnection connection = null;
                // The out connection is the cached old connection. The reader and then the
                // connection are closed at the end of every batch, so the next call finds it
                // closed and reopens it.
                IDataReader rdr = GetOldResources(resourceSql, out connection);

                if (rdr != null)
                {
                    while (rdr.Read())
                    {
                        int photoSectionID = Convert.ToInt32(rdr["SectionID"]);
                        int photoPostID = Convert.ToInt32(rdr["PostID"]);
                        int photoThreadID = Convert.ToInt32(rdr["ThreadID"]);

                        string photoFileName = Convert.ToString(rdr["FileName"]);

                        // The argument order is section, thread, post, name. The section and post
                        // locate the old file, and the thread picks the new folder.
                        bool bRet = ConvertPhotoDetail(photoSectionID, photoThreadID, photoPostID, photoFileName);

                        if (bRet)
                            countSuccess++;
                        else
                            countFailed++;
                    }
                    rdr.Close();
                }
                if (connection != null)
                {
                    connection.Close();
                }
            }

            string oldResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["oldPhotoResPath"]);
            // The Cache folder under the old photo root is removed outright with all its contents.
            string oldResPathCache = Path.Combine(oldResPath, "Cache");

            try
            {
                var cacheDir = new DirectoryInfo(oldResPathCache);
                if ((cacheDir.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    cacheDir.Attributes |= FileAttributes.Normal;
                }
                // The recursive delete removes the whole Cache tree; any error, including a
                // missing folder, is swallowed by the empty catch.
                Directory.Delete(oldResPathCache, true);//删掉Cache目录
            }
            catch { }

            string oldResPathStorage = Path.Combine(oldResPath, "Storage");

            // Only the Storage tree, where the attachments lived, is pruned of empty folders.
            DeleteNullDirectory(oldResPathStorage);

            // Every row returned by the batches counts once, as either a success or a failure.
            allCount = countSuccess + countFailed;

            result = string.Format("(V)相册附件转换完成.总共{0}个,完成{1}个,失败{2}个.", allCount, countSuccess, countFailed);

            return result;
        }
        #endregion

        #region ConvertPhotoDetail
        /// <summary>
        /// The old file lives at Storage/{section}/{post}.{fileName}.attachment. For example,
        /// section 5, post 77 and "a.jpg" give Storage/5/77.a.jpg.attachment, which moves to the
        /// thread's folder as "a.jpg".
        /// </summary>
        private bool ConvertPhotoDetail(int sectionID, int threadID, int postID, string fileName)
        {
            bool bRet = true;

            string oldResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["oldPhotoResPath"]);
            string oldFile = Path.Combine(oldResPath, string.Format("Storage/{0}/{1}.{2}.attachment", sectionID, postID, fileName));

            try
            {
                // The source is checked before any target folder is created, so a missing file
                // leaves no new folder behind.
                if (File.Exists(oldFile))
                {
                    string newResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["newPhotoResPath"]);
                    // The thread ID is padded to 12 digits for the four-level folder layout.
                    string targetPath = Path.Combine(newResPath, MakeDirectory(threadID, 12));
                    if (!Directory.Exists(targetPath))
                    {
                        Directory.CreateDirectory(targetPath);
                    }

                    // The target name drops the post prefix and the .attachment suffix, keeping
                    // only the stored file name.
                    targetPath = Path.Combine(targetPath, fileName);

                    if (!File.Exists(targetPath))
                    {
                        FileInfo oInfo = new FileInfo(oldFile);
                        if ((oInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            oInfo.Attributes |= FileAttributes.Normal;
                        }
                        File.Move(oldFile, targetPath);
                    }
                    else
                    {
                        log.ErrorFormat("目标文件{0}已经存在,没有将源文件{1}进行转换.", targetPath, oldFile);
                        bRet = false;
                    }
                }
                else
                {
                    // A row without a file on disk is logged and counted as failed.
                    log.ErrorFormat("源文件{0}不存在,没有转换成功.", oldFile);
                    bRet = false;
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("由于不可知的原因,文件{0}未能转换成功,具体错误信息为:{1}.", fileName, e.Message);
                bRet = false;
            }

            return bRet;
        }
        #endregion

        #endregion

        #region 转换文件资源

        #region ConvertFileResource
        /// <summary>
        /// Same paging scheme as the photo conversion, applied to file attachments (IsRemote=0)
        /// joined to their posts for the ThreadID.
        /// </summary>
        private string ConvertFileResource()
        {
            string result = string.Empty;

            int countSuccess = 0;
            int countFailed = 0;

            //查出附件的总数
            string countSql = @"SELECT {0} FROM wl_FilePostAttachments A JOIN wl_FilePosts P ON A.PostID= P.PostID WHERE {1}";
            string resSql = string.Format(countSql, "MAX(A.AttachmentID)", "1=1");
            // MAX(AttachmentID) sets the paging bound; an empty table yields 0 and the loop body
            // never runs.
            int maxID = GetOldResourceCount(resSql);

            resSql = string.Format(countSql, "COUNT(*)", "1=1");
            int allCount = GetOldResourceCount(resSql);


            int recLearnTimes = maxID / resCountPerDeal;
            if ((maxID % resCountPerDeal) > 0)
                recLearnTimes++;

            //分段取出资源并逐一转换
            for (int i = 0; i < recLearnTimes; i++)
            {
                // Ranges are exclusive at the bottom and inclusive at the top, so consecutive
                // batches neither overlap nor skip IDs.
                string whereStr = string.Format("A.AttachmentID>{0} AND A.AttachmentID<={1} AND A.IsRemote=0", resCountPerDeal * i, resCountPerDeal * (i + 1));

                string resourceSql = string.Format(countSql, "A.AttachmentID,A.PostID,A.SectionID,A.FileName,P.ThreadID", whereStr);
                IDbConnection connection = null;
                // The reader and the cached connection are both closed at the end of each batch so
                // the next batch can reopen it.
                IDataReader rdr = GetOldResources(resourceSql, out connection);

                if (rdr != null)
                {
                    while (rdr.Read())
                    {
                        int attachmentSectionID = Convert.ToInt32(rdr["SectionID"]);
                        int attachmentPostID = Convert.ToInt32(rdr["PostID"]);
                        int attachmentThreadID = Convert.ToInt32(rdr["ThreadID"]);

                        string attachmentFileName = Convert.ToString(rdr["FileName"]);

                        // The section and post locate the old file; the thread ID decides the new
                        // folder.
                        bool bRet = ConvertFileDetail(attachmentSectionID, attachmentThreadID, attachmentPostID, attachmentFileName);

                        if (bRet)
                            countSuccess++;
                        else
                            countFailed++;
                    }
                    rdr.Close();
                }
                if (connection != null)
                {
                    connection.Close();
                }
            }

            string oldResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["oldFileResPath"]);

            // Prunes every emptied folder under the old file root, and the root itself if it ends
            // up empty.
            DeleteNullDirectory(oldResPath);

            allCount = countSuccess + countFailed;

            result = string.Format("(V)文件附件转换完成.总共{0}个,完成{1}个,失败{2}个.", allCount, countSuccess, countFailed);

            return result;
        }
        #endregion

        #region ConvertFileDetail
        /// <summary>
        /// The old file is {section}/{post}/{fileName} under the old root. For example, 3, 900 and
        /// "doc.pdf" give 3/900/doc.pdf, which moves to the thread's 12-digit folder under its own
        /// name.
        /// </summary>
        private bool ConvertFileDetail(int sectionID, int threadID, int postID, string fileName)
        {
            bool bRet = true;

            string oldResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["oldFileResPath"]);
            string oldFile = Path.Combine(oldResPath, string.Format("{0}/{1}/{2}", sectionID, postID, fileName));

            try
            {
                if (File.Exists(oldFile))
                {
                    string newResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["newFileResPath"]);
                    // The thread ID is padded to 12 digits, so any int value fits in the four
                    // three-digit groups.
                    string targetPath = Path.Combine(newResPath, MakeDirectory(threadID, 12));
                    if (!Directory.Exists(targetPath))
                    {
                        Directory.CreateDirectory(targetPath);
                    }
                    targetPath = Path.Combine(targetPath, fileName);

                    // Refuses to overwrite: a target that already exists is logged and counted as
                    // failed, and the source is left in place.
                    if (!File.Exists(targetPath))
                    {
                        FileInfo oInfo = new FileInfo(oldFile);
                        if ((oInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            oInfo.Attributes |= FileAttributes.Normal;
                        }
                        File.Move(oldFile, targetPath);
                    }
                    else
                    {
                        log.ErrorFormat("目标文件{0}已经存在,没有将源文件{1}进行转换.", targetPath, oldFile);
                        bRet = false;
                    }
                }
                else
                {
                    log.ErrorFormat("源文件{0}不存在,没有转换成功.", oldFile);
                    bRet = false;
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("由于不可知的原因,文件{0}未能转换成功,具体错误信息为:{1}.", fileName, e.Message);
                bRet = false;
            }

            return bRet;
        }
        #endregion

        #endregion

        #region 转换活动Logo

        #region ConvertEventLogo
        /// <summary>
        /// Disk-driven conversion of event logos: each "*.logo.*" file in the old event root is
        /// moved and registered as the event's featured photo. No folders are pruned afterwards.
        /// </summary>
        private string ConvertEventLogo()
        {
            string result = string.Empty;

            int countAll = 0;
            int countSuccess = 0;
            int countFailed = 0;

            string oldResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["oldEventResPath"]);

            // Without a SearchOption only the top level of the old event root is searched.
            string[] files = Directory.GetFiles(oldResPath, "*.logo.*");

            countAll = files.Length;

            for (int i = 0; i < countAll; i++)
            {
                bool bRet = ConvertEventLogoDetail(oldResPath, files[i]);

                if (bRet)
                    countSuccess++;
                else
                    countFailed++;
            }

            // Every file found is reported as either a success or a failure, so this equals
            // files.Length.
            countAll = countSuccess + countFailed;

            result = string.Format("(V)活动Logo转换完成.总共{0}个,完成{1}个,失败{2}个.", countAll, countSuccess, countFailed);

            return result;
        }
        #endregion

        #region ConvertEventLogoDetail
        /// <summary>
        /// Moves one logo and records it in the new database. It returns false if the target
        /// exists, the ID cannot be parsed, the database write reports no rows, or anything throws.
        /// </summary>
        private bool ConvertEventLogoDetail(string resPath, string fileName)
        {
            bool bRet = true;
            string oldFile = fileName;
            try
            {
                //图片附件格式 活动ID.logo.文件名
                int eventID = 0;
                string pathIdentity = fileName.Substring(resPath.Length);
                // Example: "123.logo.banner.jpg" gives iIndex 3, so the event ID is "123" and the
                // new name is "banner.jpg". The offset iIndex + 6 skips the six characters of
                // ".logo.".
                int iIndex = pathIdentity.IndexOf(".logo.");

                // If ".logo." is not found, or the prefix is not numeric, this throws and the
                // outer catch returns false.
                eventID = Convert.ToInt32(pathIdentity.Substring(0, iIndex));

                string newResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["newEventResPath"]);
                // The event ID is padded to 12 digits; the same folder is used by
                // ConvertEventPhotoDetail.
                string targetPath = Path.Combine(newResPath, MakeDirectory(eventID, 12));
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }
                string newFileName = pathIdentity.Substring(iIndex + 6);

                targetPath = Path.Combine(targetPath, newFileName);

                if (!File.Exists(targetPath))
                {
                    FileInfo oInfo = new FileInfo(oldFile);
                    if ((oInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        oInfo.Attributes |= FileAttributes.Normal;
                    }
                    // The file is moved before the database write. If the write fails, the file is
                    // already in its new place and still counts as failed.
                    File.Move(oldFile, targetPath);

                    //添加资源到数据到
                    try
                    {
                        int iWidth = 0;
                        int iHeight = 0;

                        // Opens the file at its new location; the using block releases it before
                        // the database work starts.
                        using (FileStream file = new FileStream(targetPath, FileMode.Open))
                        {
                            ImageInfo imgInfo = new ImageInfo(file);
                            // When Check() fails, width and height stay 0 and are stored that way.
                            if (imgInfo.Check())
                            {
                                iWidth = imgInfo.Width;
                                iHeight = imgInfo.Height;
                            }
                        }

                        // One batch with two statements: the INSERT creates the photo row, and the
                        // UPDATE makes SCOPE_IDENTITY(), the ID of that new row, the event's
                        // featured photo. The single @FileName parameter fills both name columns,
                        // and the content type is fixed regardless of the file's extension.
                        string resourceSql = string.Format("INSERT INTO pribenix_EventPhotos (EventID,FriendlyFileName,[FileName],ContentType,UserHostAddress,Height,Width) VALUES({0},@FileName,@FileName,'image/jpeg','127.0.0.1',{1},{2});", eventID, iHeight, iWidth);
                        resourceSql += string.Format("UPDATE pribenix_EventThreads SET FeaturedPhotoID= (SELECT SCOPE_IDENTITY()) WHERE EventID={0}", eventID);
                        // The success value comes from SetNewResource, which is true only when
                        // ExecuteNonQuery reports at least one affected row.
                        bRet = SetNewResource(resourceSql, new SqlParameter("@FileName", newFileName));
                    }
                    catch (Exception ex)
                    {
                        // The inner catch keeps database or image-reading errors from reaching the
                        // outer handler and marks the logo as failed.
                        log.ErrorFormat("由于不可知的原因,文件{0}未能转换成功,具体错误信息为:{1}.", fileName, ex.Message);
                        bRet = false;
                    }
                }
                else
                {
                    log.ErrorFormat("目标文件{0}已经存在,没有将源文件{1}进行转换.", targetPath, oldFile);
                    bRet = false;
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("由于不可知的原因,文件{0}未能转换成功,具体错误信息为:{1}.", fileName, e.Message);
                bRet = false;
            }
            return bRet;
        }
        #endregion

        #endregion

        #region 转换活动图片

        #region ConvertEventPhoto
        /// <summary>
        /// First deletes every top-level "Thumb_*" file in the old event root. It then pages
        /// through event attachments by AttachmentID, moving each file and updating the stored
        /// image size. Unlike the photo and file conversions, this query has no IsRemote filter and
        /// no join.
        /// </summary>
        private string ConvertEventPhoto()
        {
            string result = string.Empty;

            int countAll = 0;
            int countSuccess = 0;
            int countFailed = 0;

            string oldResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["oldEventResPath"]);

            //先删掉缩略图
            string[] thumbFiles = Directory.GetFiles(oldResPath, "Thumb_*");
            // The same counter is reused later as the batch index of the paging loop.
            int i = 0;
            while (i < thumbFiles.Length)
            {
                try
                {
                    var thumbInfo = new FileInfo(thumbFiles[i]);
                    if ((thumbInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        thumbInfo.Attributes |= FileAttributes.Normal;
                    }
                    // Thumbnail deletions are not counted, and any error on one file is swallowed
                    // so the rest are still tried.
                    File.Delete(thumbFiles[i]);
                }
                catch { }

                i++;
            }
            string countSql = @"SELECT {0} FROM wl_EventPostAttachments A WHERE {1}";
            string resSql = string.Format(countSql, "MAX(A.AttachmentID)", "1=1");
            // MAX(AttachmentID) bounds the paging; with no rows it comes back as 0 and no batch
            // runs.
            int maxID = GetOldResourceCount(resSql);

            resSql = string.Format(countSql, "COUNT(*)", "1=1");
            countAll = GetOldResourceCount(resSql);

            int totalRecLearnTimes = maxID / resCountPerDeal;
            if ((maxID % resCountPerDeal) > 0)
                totalRecLearnTimes++;

            //分段取出资源并逐一转换
            for (i = 0; i < totalRecLearnTimes; i++)
            {
                // Exclusive lower and inclusive upper bounds give each attachment ID exactly one
                // batch.
                string whereStr = string.Format("A.AttachmentID>{0} AND A.AttachmentID<={1} ", resCountPerDeal * i, resCountPerDeal * (i + 1));

                string resourceSql = string.Format(countSql, "A.AttachmentID,A.PostID,A.EventID,A.FileName", whereStr);
                IDbConnection connection = null;
                IDataReader rdr = GetOldResources(resourceSql, out connection);

                if (rdr != null)
                {
                    while (rdr.Read())
                    {
                        int attachmentID = Convert.ToInt32(rdr["AttachmentID"]);
                        int attachmentPostID = Convert.ToInt32(rdr["PostID"]);
                        int attachmentEventID = Convert.ToInt32(rdr["EventID"]);

                        string attachmentFileName = Convert.ToString(rdr["FileName"]);

                        // The attachment ID is passed through so the size update can find the
                        // matching pribenix_EventPhotos row.
                        bool bRet = ConvertEventPhotoDetail(attachmentEventID, attachmentPostID, attachmentID, attachmentFileName);

                        if (bRet)
                            countSuccess++;
                        else
                            countFailed++;
                    }
                    rdr.Close();
                }
                if (connection != null)
                {
                    connection.Close();
                }
            }

            // Pruning runs after the thumbnails are deleted and all files are moved, so folders
            // they emptied can go.
            DeleteNullDirectory(oldResPath);

            countAll = countSuccess + countFailed;

            result = string.Format("(V)活动图片转换完成.总共{0}个,完成{1}个,失败{2}个.", countAll, countSuccess, countFailed);

            return result;
        }
        #endregion

        #region ConvertEventPhotoDetail
        /// <summary>
        /// The old file sits flat in the event root as {event}.{post}.{fileName}. For example, 12,
        /// 345 and "x.jpg" give "12.345.x.jpg", which moves to the event's 12-digit folder as
        /// "x.jpg".
        /// </summary>
        private bool ConvertEventPhotoDetail(int eventID, int postID, int attachmentID, string fileName)
        {
            bool bRet = true;

            string oldResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["oldEventResPath"]);
            string oldFile = Path.Combine(oldResPath, string.Format("{0}.{1}.{2}", eventID, postID, fileName));

            try
            {
                if (File.Exists(oldFile))
                {
                    string newResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["newEventResPath"]);
                    string targetPath = Path.Combine(newResPath, MakeDirectory(eventID, 12));
                    if (!Directory.Exists(targetPath))
                    {
                        Directory.CreateDirectory(targetPath);
                    }
                    targetPath = Path.Combine(targetPath, fileName);
                    // An existing target is never overwritten; the clash is logged and the
                    // attachment counts as failed.
                    if (!File.Exists(targetPath))
                    {
                        FileInfo oInfo = new FileInfo(oldFile);
                        if ((oInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            oInfo.Attributes |= FileAttributes.Normal;
                        }
                        // The move happens before the size update, so a later failure still leaves
                        // the file in the new folder.
                        File.Move(oldFile, targetPath);

                        //转换成功,添加资源到数据到
                        try
                        {
                            int iWidth = 0;
                            int iHeight = 0;

                            using (FileStream file = new FileStream(targetPath, FileMode.Open))
                            {
                                ImageInfo imgInfo = new ImageInfo(file);
                                // When Check() fails, 0 is written for both height and width.
                                if (imgInfo.Check())
                                {
                                    iWidth = imgInfo.Width;
                                    iHeight = imgInfo.Height;
                                }
                            }

                            //更新 pribenix_EventPhotos 添加高和宽
                            string resourceSql = string.Format("UPDATE pribenix_EventPhotos set Height={1},Width={2} where AttachmentID= {0}", attachmentID, iHeight, iWidth);
                            // The row count is not checked, so the attachment stays a success even
                            // when no row has this AttachmentID; only an exception turns it into a
                            // failure.
                            SetNewResource(resourceSql);
                        }
                        catch (Exception ex)
                        {
                            log.ErrorFormat("由于不可知的原因,文件{0}未能转换成功,具体错误信息为:{1}.", fileName, ex.Message);
                            bRet = false;
                        }
                    }
                    else
                    {
                        log.ErrorFormat("目标文件{0}已经存在,没有将源文件{1}进行转换.", targetPath, oldFile);
                        bRet = false;
                    }
                }
                else
                {
                    log.ErrorFormat("源文件{0}不存在,没有转换成功.", oldFile);
                    bRet = false;
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("由于不可知的原因,文件{0}未能转换成功,具体错误信息为:{1}.", fileName, e.Message);
                bRet = false;
            }

            return bRet;
        }
        #endregion

        #endregion

        #region 转换友情链接

        #region ConvertFriendlyLinkResource
        /// <summary>
        /// Runs three passes, over user, club and site link tables, all paged the same way by
        /// LinkID and sharing one pair of counters. The passes differ only in the owner ID they
        /// pass on and the subfolder name.
        /// </summary>
        private string ConvertFriendlyLinkResource()
        {
            string result = string.Empty;

            int countAll = 0;
            int countSuccess = 0;
            int countFailed = 0;

            string oldResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["oldFriendlyLinkResPath"]);

            //查出用户链接的总数
            string countSql = @"SELECT {0} FROM wl_UserLinks A WHERE {1}";
            string resSql = string.Format(countSql, "MAX(A.LinkID)", "1=1");
            // MAX(LinkID) of the user links bounds the first paging loop; an empty table gives 0
            // and skips it.
            int maxID = GetOldResourceCount(resSql);

            resSql = string.Format(countSql, "COUNT(*)", "1=1");
            countAll = GetOldResourceCount(resSql);


            int recLearnTimes = maxID / resCountPerDeal;
            if ((maxID % resCountPerDeal) > 0)
                recLearnTimes++;

            //分段取出资源并逐一转换
            for (int i = 0; i < recLearnTimes; i++)
            {
                // Exclusive lower and inclusive upper bounds keep each LinkID in a single batch.
                string whereStr = string.Format("A.LinkID>{0} AND A.LinkID<={1}", resCountPerDeal * i, resCountPerDeal * (i + 1));

                string resourceSql = string.Format(countSql, "A.LinkID,A.UserID,A.ImageUrl", whereStr);
                IDbConnection connection = null;
                IDataReader rdr = GetOldResources(resourceSql, out connection);

                if (rdr != null)
                {
                    while (rdr.Read())
                    {
                        int linkID = Convert.ToInt32(rdr["LinkID"]);
                        int itemID = Convert.ToInt32(rdr["UserID"]);

                        string itemImageUrl = Convert.ToString(rdr["ImageUrl"]);
                        // User links go under a "User" subfolder, with the owning user's ID as the
                        // folder key.
                        bool? bRet = ConvertFriendlyLinkDetail(itemID, linkID, itemImageUrl, "User");
                        // A null result means the link had no image; it is left out of both
                        // counters.
                        if (bRet != null)
                        {
                            if (bRet.Value)
                                countSuccess++;
                            else
                                countFailed++;
                        }
                    }
                    rdr.Close();
                }
                if (connection != null)
                {
                    connection.Close();
                }
            }

            //查出圈子链接的总数
            countSql = @"SELECT {0} FROM wl_ClubLinks A WHERE {1}";
            resSql = string.Format(countSql, "MAX(A.LinkID)", "1=1");
            // The club pass reuses the variables from the user pass and recomputes its own paging
            // bound.
            maxID = GetOldResourceCount(resSql);

            resSql = string.Format(countSql, "COUNT(*)", "1=1");
            countAll = GetOldResourceCount(resSql);


            recLearnTimes = maxID / resCountPerDeal;
            if ((maxID % resCountPerDeal) > 0)
                recLearnTimes++;

            //分段取出资源并逐一转换
            for (int i = 0; i < recLearnTimes; i++)
            {
                string whereStr = string.Format("A.LinkID>{0} AND A.LinkID<={1}", resCountPerDeal * i, resCountPerDeal * (i + 1));

                string resourceSql = string.Format(countSql, "A.LinkID,A.ClubID,A.ImageUrl", whereStr);
                IDbConnection connection = null;
                IDataReader rdr = GetOldResources(resourceSql, out connection);

                if (rdr != null)
                {
                    while (rdr.Read())
                    {
                        int linkID = Convert.ToInt32(rdr["LinkID"]);
                        int itemID = Convert.ToInt32(rdr["ClubID"]);

                        string itemImageUrl = Convert.ToString(rdr["ImageUrl"]);
                        // Club links go under a "Club" subfolder, keyed by the owning club's ID.
                        bool? bRet = ConvertFriendlyLinkDetail(itemID, linkID, itemImageUrl, "Club");
                        if (bRet != null)
                        {
                            if (bRet.Value)
                                countSuccess++;
                            else
                                countFailed++;
                        }
                    }
                    rdr.Close();
                }
                if (connection != null)
                {
                    connection.Close();
                }
            }

            //查出网站链接的总数
            countSql = @"SELECT {0} FROM wl_SiteLinks A WHERE {1}";
            resSql = string.Format(countSql, "MAX(A.LinkID)", "1=1");
            // The site pass has its own paging bound from MAX(LinkID) of the site links.
            maxID = GetOldResourceCount(resSql);

            resSql = string.Format(countSql, "COUNT(*)", "1=1");
            countAll = GetOldResourceCount(resSql);


            recLearnTimes = maxID / resCountPerDeal;
            if ((maxID % resCountPerDeal) > 0)
                recLearnTimes++;

            //分段取出资源并逐一转换
            for (int i = 0; i < recLearnTimes; i++)
            {
                string whereStr = string.Format("A.LinkID>{0} AND A.LinkID<={1}", resCountPerDeal * i, resCountPerDeal * (i + 1));

                string resourceSql = string.Format(countSql, "A.LinkID,A.ImageUrl", whereStr);
                IDbConnection connection = null;
                IDataReader rdr = GetOldResources(resourceSql, out connection);

                if (rdr != null)
                {
                    while (rdr.Read())
                    {
                        int linkID = Convert.ToInt32(rdr["LinkID"]);

                        string itemImageUrl = Convert.ToString(rdr["ImageUrl"]);
                        // Site links have no owner ID, so 0 is passed and every site image lands
                        // in Site/000/000/000.
                        bool? bRet = ConvertFriendlyLinkDetail(0, linkID, itemImageUrl, "Site");
                        if (bRet != null)
                        {
                            if (bRet.Value)
                                countSuccess++;
                            else
                                countFailed++;
                        }
                    }
                    rdr.Close();
                }
                if (connection != null)
                {
                    connection.Close();
                }
            }

            // The total covers all three passes: every link with a non-empty image that was
            // attempted.
            countAll = countSuccess + countFailed;

            result = string.Format("(V)友情链接附件转换完成.总共{0}个,完成{1}个,失败{2}个.", countAll, countSuccess, countFailed);

            return result;
        }
        #endregion

        #region ConvertFriendlyLinkDetail
        /// <summary>
        /// Moves one link image. It returns null when ImageUrl is empty, true when moved, and false
        /// when the source is missing, the target exists, or anything throws.
        /// </summary>
        private bool? ConvertFriendlyLinkDetail(int itemID, int linkID, string fileName, string pathSep)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;

            bool bRet = true;

            string oldResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["oldFriendlyLinkResPath"]);
            // ImageUrl is treated as a path relative to the old link root.
            string oldFile = Path.Combine(oldResPath, fileName);

            try
            {
                if (File.Exists(oldFile))
                {
                    string newResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["newFriendlyLinkResPath"]);
                    // The kind ("User", "Club" or "Site") becomes a subfolder under the new root,
                    // ahead of the ID folders.
                    string targetPath = Path.Combine(newResPath, pathSep);
                    // IDs are padded to 9 digits here. For example, 4567 becomes "000004567",
                    // giving 000/004/567.
                    targetPath = Path.Combine(targetPath, MakeDirectory(itemID, 9));
                    if (!Directory.Exists(targetPath))
                    {
                        Directory.CreateDirectory(targetPath);
                    }

                    // The first five characters of the stored name are dropped. A name shorter
                    // than five characters throws, and the catch below counts it as failed.
                    string newFileName = fileName.Substring(5); //去掉前缀

                    targetPath = Path.Combine(targetPath, newFileName);

                    // An existing target is never overwritten; the source stays and the link
                    // counts as failed.
                    if (!File.Exists(targetPath))
                    {
                        FileInfo oInfo = new FileInfo(oldFile);
                        if ((oInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            oInfo.Attributes |= FileAttributes.Normal;
                        }
                        File.Move(oldFile, targetPath);
                    }
                    else
                    {
                        log.ErrorFormat("目标文件{0}已经存在,没有将源文件{1}进行转换.", targetPath, oldFile);
                        bRet = false;
                    }
                }
                else
                {
                    log.ErrorFormat("源文件{0}不存在,没有转换成功.", oldFile);
                    bRet = false;
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("由于不可知的原因,文件{0}未能转换成功,具体错误信息为:{1}.", fileName, e.Message);
                bRet = false;
            }

            return bRet;
        }
        #endregion

        #endregion

        #region 转换头像资源

        #region ConvertAvatarResource
        /// <summary>
        /// First deletes every top-level file in the old avatar root. It then converts each file in
        /// its "original" subfolder to a fixed name inside the user's folder, and prunes that
        /// subfolder.
        /// </summary>
        private string ConvertAvatarResource()
        {
            string result = string.Empty;

            int countAll = 0;
            int countSuccess = 0;
            int countFailed = 0;

            string oldResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["oldAvatarResPath"]);
            //先删系统图片
            string[] sysFiles = Directory.GetFiles(oldResPath, "*.*", System.IO.SearchOption.TopDirectoryOnly);
            int i = 0;
            while (i < sysFiles.Length)
            {
                try
                {
                    var info = new FileInfo(sysFiles[i]);
                    if ((info.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        info.Attributes |= FileAttributes.Normal;
                    }
                    // Deletion errors are swallowed and the deleted files are not counted.
                    File.Delete(sysFiles[i]);
                }
                catch { }

                i++;
            }

            // Ending the path with a separator lets ConvertAvatarDetail cut it off by length and
            // be left with the bare file name.
            oldResPath = Path.Combine(oldResPath, "original/");

            // Only the top level of "original" is converted; any deeper files are ignored.
            string[] files = Directory.GetFiles(oldResPath);

            countAll = files.Length;

            for (i = 0; i < countAll; i++)
            {
                bool bRet = ConvertAvatarDetail(oldResPath, files[i]);

                if (bRet)
                    countSuccess++;
                else
                    countFailed++;
            }

            // Prunes empty folders inside "original" and removes "original" itself if nothing is
            // left in it.
            DeleteNullDirectory(oldResPath);

            countAll = countSuccess + countFailed;

            result = string.Format("(V)用户头像转换完成.总共{0}个,完成{1}个,失败{2}个.", countAll, countSuccess, countFailed);

            return result;
        }
        #endregion

        #region ConvertAvatarDetail
        /// <summary>
        /// Moves one avatar. The user ID is the part of the name before the first '.'. For example,
        /// "42.png" gives ID 42, folder 000/000/042 from "000000042", and the name
        /// "42.jpg-original.jpg" whatever the source extension.
        /// </summary>
        private bool ConvertAvatarDetail(string resPath, string fileName)
        {
            bool bRet = true;
            string oldFile = fileName;
            try
            {
                int userID = 0;
                string pathIdentity = fileName.Substring(resPath.Length);
                int iIndex = pathIdentity.IndexOf(".");

                // A name without '.' makes IndexOf return -1 and Substring throw, and a
                // non-numeric prefix makes ToInt32 throw; both end as false.
                userID = Convert.ToInt32(pathIdentity.Substring(0, iIndex));

                string newResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["newAvatarResPath"]);
                string targetPath = Path.Combine(newResPath, MakeDirectory(userID, 9));
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }
                string newFileName = userID + ".jpg-original.jpg";//固定名称：userid + “.jpg-original.jpg

                targetPath = Path.Combine(targetPath, newFileName);

                // An existing target is never overwritten; the clash is logged and the avatar
                // counts as failed.
                if (!File.Exists(targetPath))
                {
                    FileInfo oInfo = new FileInfo(oldFile);
                    if ((oInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        oInfo.Attributes |= FileAttributes.Normal;
                    }
                    File.Move(oldFile, targetPath);
                }
                else
                {
                    log.ErrorFormat("目标文件{0}已经存在,没有将源文件{1}进行转换.", targetPath, oldFile);
                    bRet = false;
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("由于不可知的原因,文件{0}未能转换成功,具体错误信息为:{1}.", fileName, e.Message);
                bRet = false;
            }
            return bRet;
        }
        #endregion

        #endregion

        #region 转换社区资源

        #region ConvertClubResource
        /// <summary>
        /// Deletes three families of old top-level club images, then converts each
        /// "original_customizedphoto_*" file to the club's folder and flags the club as having a
        /// logo.
        /// </summary>
        private string ConvertClubResource()
        {
            string result = string.Empty;

            int countAll = 0;
            int countSuccess = 0;
            int countFailed = 0;

            string oldResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["oldClubResPath"]);

            //先删掉头像
            string[] defFiles = Directory.GetFiles(oldResPath, "customizedphoto_*", System.IO.SearchOption.TopDirectoryOnly);
            int i = 0;
            while (i < defFiles.Length)
            {
                try
                {
                    var info = new FileInfo(defFiles[i]);
                    if ((info.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        info.Attributes |= FileAttributes.Normal;
                    }
                    File.Delete(defFiles[i]);
                }
                catch { }

                i++;
            }

            //先删、缩略头像图片
            defFiles = Directory.GetFiles(oldResPath, "logo_*", System.IO.SearchOption.TopDirectoryOnly);
            i = 0;
            while (i < defFiles.Length)
            {
                try
                {
                    var info = new FileInfo(defFiles[i]);
                    if ((info.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        info.Attributes |= FileAttributes.Normal;
                    }
                    File.Delete(defFiles[i]);
                }
                catch { }

                i++;
            }

            //先删、临时头像图片
            defFiles = Directory.GetFiles(oldResPath, "original_logo_*", System.IO.SearchOption.TopDirectoryOnly);
            i = 0;
            while (i < defFiles.Length)
            {
                try
                {
                    var info = new FileInfo(defFiles[i]);
                    if ((info.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        info.Attributes |= FileAttributes.Normal;
                    }
                    File.Delete(defFiles[i]);
                }
                catch { }

                i++;
            }

            // Without a SearchOption only the top level is searched; these are the only club files
            // converted.
            string[] files = Directory.GetFiles(oldResPath, "original_customizedphoto_*");

            countAll = files.Length;

            for (i = 0; i < countAll; i++)
            {
                bool bRet = ConvertClubDetail(oldResPath, files[i]);

                if (bRet)
                    countSuccess++;
                else
                    countFailed++;
            }

            // Prunes folders left empty under the old club root after the deletions and moves.
            DeleteNullDirectory(oldResPath);

            countAll = countSuccess + countFailed;

            result = string.Format("(V)圈子附件转换完成.总共{0}个,完成{1}个,失败{2}个.", countAll, countSuccess, countFailed);

            return result;
        }
        #endregion

        #region ConvertClubDetail
        /// <summary>
        /// Moves one club image and sets the club's HasLogo flag. The relative name must begin with
        /// the 25-character prefix "original_customizedphoto_".
        /// </summary>
        private bool ConvertClubDetail(string resPath, string fileName)
        {
            bool bRet = true;

            string oldFile = fileName;

            try
            {
                int clubID = 0;

                string pathIdentity = fileName.Substring(resPath.Length);
                int iIndex = pathIdentity.IndexOf(".");

                // 25 is the length of "original_customizedphoto_". For
                // "original_customizedphoto_77.jpg", iIndex is 27, so Substring(25, 2) gives "77".
                string strID = pathIdentity.Substring(25, iIndex - 25);
                clubID = Convert.ToInt32(strID);

                string newResPath = WebUtils.GetPhysicalFilePath(ConfigurationManager.AppSettings["newClubResPath"]);
                // The club ID is padded to 9 digits. For example, 77 becomes "000000077", giving
                // 000/000/077.
                string targetPath = Path.Combine(newResPath, MakeDirectory(clubID, 9));
                if (!Directory.Exists(targetPath))
                {
                    Directory.CreateDirectory(targetPath);
                }
                // Both {1} slots take "jpg", so club 77 becomes "77.jpg-original.jpg".
                string newFileName = string.Format("{0}.{1}-original.{1}", clubID, "jpg");//固定名称：clubid + “.jpg-original.jpg

                targetPath = Path.Combine(targetPath, newFileName);

                if (!File.Exists(targetPath))
                {
                    FileInfo oInfo = new FileInfo(oldFile);
                    if ((oInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        oInfo.Attributes |= FileAttributes.Normal;
                    }
                    // The file moves before the database update, so a failed update still leaves
                    // the file in its new place.
                    File.Move(oldFile, targetPath);

                    //成功存储文件之后，再更新数据库
                    //更新社区 存在头像 字段 HasLogo
                    string resourceSql = string.Format("UPDATE pribenix_Clubs SET HasLogo= 1 WHERE ClubID= {0}", clubID);

                    try
                    {
                        // The returned row count is ignored; only an exception marks the club as
                        // failed.
                        SetNewResource(resourceSql);
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("由于不可知的原因,文件{0}未能转换成功,具体错误信息为:{1}.", fileName, ex.Message);
                        bRet = false;
                    }
                }
                else
                {
                    log.ErrorFormat("目标文件{0}已经存在,没有将源文件{1}进行转换.", targetPath, oldFile);
                    bRet = false;
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat("由于不可知的原因,文件{0}未能转换成功,具体错误信息为:{1}.", fileName, e.Message);
                bRet = false;
            }
            return bRet;
        }
        #endregion

        #endregion

        #region GetOldConnection
        /// <summary>
        /// Creates the old-database connection on first use and returns the same object afterwards.
        /// It prefers the "oldConnection" setting and falls back to "SiteSqlServer" when that
        /// setting is null or empty, in which case old and new queries reach the same database.
        /// </summary>
        SqlConnection GetOldConnection()
        {
            if (oldConnection == null)
            {
                string cnnStr = string.Empty;

                string connSetting = DalroNia.Configuration.PRIBENIXConfig.Instance().GetConnectionString("oldConnection");
                if (connSetting != null)
                {
                    cnnStr = connSetting;
                }

                // Covers both a missing setting and one configured as an empty string.
                if (string.IsNullOrEmpty(cnnStr))
                {
                    cnnStr = DalroNia.Configuration.PRIBENIXConfig.Instance().GetConnectionString("SiteSqlServer");
                }

                oldConnection = new SqlConnection(cnnStr);
            }

            return oldConnection;
        }
        #endregion

        #region GetNewConnection
        /// <summary>
        /// Creates the new-database connection on first use from "SiteSqlServer" and caches it in
        /// newConnection.
        /// </summary>
        SqlConnection GetNewConnection()
        {
            if (newConnection == null)
            {
                string cnnStr = string.Empty;

                cnnStr = DalroNia.Configuration.PRIBENIXConfig.Instance().GetConnectionString("SiteSqlServer");

                newConnection = new SqlConnection(cnnStr);
            }

            return newConnection;
        }
        #endregion

        #region GetOldResourceCount
        /// <summary>
        /// Runs a single-value query on the old database and returns it as an int. A NULL result
        /// (such as MAX over no rows) or a non-int value yields 0, and an empty query yields 0
        /// without touching the database.
        /// </summary>
        int GetOldResourceCount(string resCountSql)
        {
            var result = 0;

            if (!string.IsNullOrEmpty(resCountSql))
            {
                SqlConnection cnn = GetOldConnection();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = resCountSql;
                    cmd.Connection = cnn;
                    // Open is unconditional, and opening an already open SqlConnection throws. The
                    // cached connection must therefore be closed on entry, which the paging loops
                    // ensure by closing it after each batch.
                    cnn.Open();

                    // The as-cast gives null for DBNull or any non-int type, and ?? maps that to
                    // 0.
                    result = (cmd.ExecuteScalar() as int?) ?? 0;

                    cnn.Close();
                }
            }

            return result;
        }
        #endregion

        #region GetOldResources
        /// <summary>
        /// Runs a query on the old database and returns an open reader. The caller must close the
        /// reader and then the returned connection. For an empty query both the reader and the
        /// connection come back null.
        /// </summary>
        IDataReader GetOldResources(string resSql, out IDbConnection connection)
        {
            var result = (IDataReader)null;

            connection = null;

            if (!string.IsNullOrEmpty(resSql))
            {
                SqlConnection cnn = GetOldConnection();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = resSql;
                    cmd.Connection = cnn;
                    // Opens only when closed, so the connection left open by the previous
                    // statement can be reused.
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    result = cmd.ExecuteReader();
                    // The connection is handed out only when a reader was produced, so the caller
                    // knows what to close.
                    connection = cnn;
                }
            }

            return result;
        }
        #endregion

        #region GetNewResources
        /// <summary>
        /// Mirrors GetOldResources against the new-database connection; the caller closes the
        /// reader and the returned connection.
        /// </summary>
        IDataReader GetNewResources(string resSql, out IDbConnection connection)
        {
            var result = (IDataReader)null;

            connection = null;

            if (!string.IsNullOrEmpty(resSql))
            {
                SqlConnection cnn = GetNewConnection();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = resSql;
                    cmd.Connection = cnn;
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    result = cmd.ExecuteReader();
                    connection = cnn;
                }
            }

            return result;
        }
        #endregion

        #region SetNewResource
        /// <summary>
        /// Runs a non-query on the new database with optional parameters. It returns true only when
        /// ExecuteNonQuery reports at least one affected row, and false for an empty statement.
        /// </summary>
        bool SetNewResource(string resSql, params SqlParameter[] parameters)
        {
            bool result = false;

            if (!string.IsNullOrEmpty(resSql))
            {
                SqlConnection cnn = GetNewConnection();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = resSql;
                    cmd.Connection = cnn;
                    // With params, callers that pass no parameters get an empty array, which adds
                    // nothing.
                    if (parameters != null)
                    {
                        cmd.Parameters.AddRange(parameters);
                    }
                    if (cnn.State == ConnectionState.Closed)
                    {
                        cnn.Open();
                    }

                    // For a batch of several statements, as in the event-logo insert and update,
                    // this is the row count reported for the whole batch.
                    int iRow = cmd.ExecuteNonQuery();

                    if (iRow > 0)
                        result = true;

                    // Closing here lets the next call find the cached connection closed and open
                    // it again.
                    cnn.Close();
                }
            }

            return result;
        }
        #endregion

        #region MakeDirectory
        /// <summary>
        /// 生成文件目录
        /// </summary>
        /// <param name="associateID"></param>
        /// <param name="padCount">补齐的位数</param>
        /// <returns></returns>
        protected string MakeDirectory(int associateID, int padCount)
        {
            var folder = (string)null;
            // The ID is padded with zeros, then cut into three-character groups. For example,
            // 12345 with 12 gives "000000012345" and the groups 000, 000, 012 and 345; with 9 it
            // gives "000012345" and the groups 000, 012 and 345.
            string resItemID = associateID.ToString().PadLeft(padCount, '0');

            //生成目录结构
            if (padCount == 9)//3-3-3
            {
                // With 9 digits, IDs up to 999,999,999 keep every digit in the three groups.
                folder = FileStorageProvider.Instance().MakeDirectory(resItemID.Substring(0, 3), resItemID.Substring(3, 3), resItemID.Substring(6, 3));
            }
            else//3-3-3-3
            {
                // Any padCount other than 9 takes this four-group branch; 12 digits hold any
                // non-negative int, whose maximum has ten digits.
                folder = FileStorageProvider.Instance().MakeDirectory(resItemID.Substring(0, 3), resItemID.Substring(3, 3), resItemID.Substring(6, 3), resItemID.Substring(9, 3));
            }
            return folder;
        }
        #endregion

        #region DeleteNullDirectory
        /// <summary>
        /// Removes every subfolder of the given root that holds no files at any depth, then removes
        /// the root itself if it has no files or folders left directly in it. Errors on any one
        /// folder are swallowed.
        /// </summary>
        void DeleteNullDirectory(string oldResPath)
        {
            // The full list of subfolders is taken once, before anything is deleted.
            string[] dirs = Directory.GetDirectories(oldResPath, "*", System.IO.SearchOption.AllDirectories);

            int i = 0;
            while (i < dirs.Length)
            {
                try
                {
                    DirectoryInfo oInfo = new DirectoryInfo(dirs[i]);

                    // Needed because deleting an empty folder earlier in the list also removes its
                    // subfolders, which would otherwise be touched again.
                    if (oInfo.Exists)
                    {
                        if ((oInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            oInfo.Attributes |= FileAttributes.Normal;
                        }

                        // Searching all depths means a folder is deleted only when its whole
                        // subtree is free of files; folders that contain only empty folders also
                        // qualify.
                        FileInfo[] files = oInfo.GetFiles("*", System.IO.SearchOption.AllDirectories);
                        // Delete(true) also removes the empty subfolders beneath it in one step.
                        if (files.Length == 0)
                            oInfo.Delete(true);
                    }
                }
                catch
                {
                }
                i++;
            }

            DirectoryInfo oPath = new DirectoryInfo(oldResPath);

            if (oPath.Exists)
            {
                try
                {
                    // Only direct children are counted, so the root stays unless every file and
                    // subfolder under it is already gone.
                    int iRecLearn = oPath.GetFiles().Length + oPath.GetDirectories().Length;
                    if (iRecLearn == 0)
                    {
                        if ((oPath.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            oPath.Attributes |= FileAttributes.Normal;
                        }
                        // The non-recursive Delete is enough here, since the check above found the
                        // root empty.
                        oPath.Delete();
                    }
                }
                catch
                {
                }
            }
        }
        #endregion

        /// <summary>
        /// Returning false makes ASP.NET use a fresh handler instance per request, so the cached
        /// connection fields never carry over between requests.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
