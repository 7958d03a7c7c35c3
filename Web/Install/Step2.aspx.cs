/*
 * Checks that the site can run before installation goes on. It tests write access to four folders,
 * asks NETVersionChecker about two framework versions, and rewrites web.config to drop one HTTP
 * module entry, which also proves the file can be saved. Each check fills its own table row with a
 * status text and CSS classes, and any failure sets the shared isError flag. After all checks,
 * isError decides whether the user gets an enabled re-check button or the NextStep button to
 * Step3_1. The Session entries isTips and TipsContent carry notices for a later page.
 */
using System;
using System.IO;
using System.Xml;

namespace DalroNia.Web.Install
{
    using File = System.IO.File;
    public partial class Step2 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Handlers are attached on every load, postbacks included, because attached events are
            // not kept between requests; all checks below also rerun on each load.
            ReExamine.Click += new EventHandler(ReExamine_Click);
            NextStep.Click += new EventHandler(NextStep_Click);

            // Only a failed check ever sets this to true, so one failure anywhere blocks the next
            // step.
            bool isError = false;

            // Server.MapPath turns the app-relative path into a physical folder; a missing folder
            // is created and counted as writable without a test write.
            if (CheckFolderWriteable(Server.MapPath("~/Uploads")))
            {
                Uploadstd.Attributes["class"] = "";
                UploadsExamine.Text = "/Uploads文件夹检测";
                UploadsStatus.Text = "成功";
                UploadsSpan.Attributes["class"] = "detectionright";
            }
            else
            {
                isError = true;

                Uploadstd.Attributes["class"] = "detectionError-font";
                UploadsExamine.Text = "/Uploads文件夹检测";
                UploadsStatus.Text = "失败";
                UploadsSpan.Attributes["class"] = "detectionError";
            }
            if (CheckFolderWriteable(Server.MapPath("~/HttpCache")))
            {
                HttpCacheTd.Attributes["class"] = "";
                HttpCacheExamine.Text = "/HttpCache文件夹检测";
                HttpCacheStatus.Text = "成功";
                HttpCacheSpan.Attributes["class"] = "detectionright";

            }
            else
            {
                isError = true;

                HttpCacheTd.Attributes["class"] = "detectionError-font";
                HttpCacheExamine.Text = "/HttpCache文件夹检测";
                HttpCacheStatus.Text = "失败";
                HttpCacheSpan.Attributes["class"] = "detectionError";
            }
            if (CheckFolderWriteable(Server.MapPath("~/Logs")))
            {
                LogsTd.Attributes["class"] = "";
                LogsExamine.Text = "/Logs文件夹检测";
                LogsStatus.Text = "成功";
                LogsSpan.Attributes["class"] = "detectionright";
            }
            else
            {
                isError = true;

                LogsTd.Attributes["class"] = "detectionError-font";
                LogsExamine.Text = "/Logs文件夹检测失败";
                LogsStatus.Text = "失败";
                LogsSpan.Attributes["class"] = "detectionError";
            }
            if (CheckFolderWriteable(Server.MapPath("~/IndexFiles")))
            {
                IndexFilestd.Attributes["class"] = "";
                IndexFilesExamine.Text = "/IndexFiles文件夹检测";
                IndexFilesStatus.Text = "成功";
                IndexFilesSpan.Attributes["class"] = "detectionright";

            }
            else
            {
                isError = true;

                IndexFilestd.Attributes["class"] = "detectionError-font";
                IndexFilesExamine.Text = "/IndexFiles文件夹检测";
                IndexFilesStatus.Text = "失败";
                IndexFilesSpan.Attributes["class"] = "detectionError";
            }

            // Each info object describes a minimum version; a true return from
            // CheckRequiredDOTNETVersion is read as that version being present.
            NETVersionChecker.DOTNETVersionInfo vJSON;
            vJSON = new NETVersionChecker.DOTNETVersionInfo();
            vJSON.FrameworkVersion = 3.5;
            vJSON.ServicePack = 1;
            bool fromaterror1 = NETVersionChecker.CheckRequiredDOTNETVersion(vJSON);

            NETVersionChecker.DOTNETVersionInfo vJSON2;
            vJSON2 = new NETVersionChecker.DOTNETVersionInfo();
            vJSON2.FrameworkVersion = 4.0;
            bool fromaterror2 = NETVersionChecker.CheckRequiredDOTNETVersion(vJSON2);

            // Either version is enough to pass. Example: with only 4.0 reported, fromaterror1 is
            // false and fromaterror2 is true, so the row text ends in ",4.0" with nothing added
            // for 3.5 SP1.
            if (fromaterror1 || fromaterror2)
            {
                FrameworkVersiontd.Attributes["class"] = "";
                FrameworkExamine.Text = "已安装Framework版本" + (fromaterror1 ? "3.5sp1" : string.Empty) + (fromaterror2 ? ",4.0" : string.Empty);
                FrameworkStatus.Text = "成功";
                FrameworkVersion.Attributes["class"] = "detectionright";

                // The 4.0 notice tells the user to replace web.config with web4.0.config from the
                // Web folder; it is kept in Session for a later page to show.
                if (fromaterror2)
                {
                    Session["isTips"] = true;
                    Session["TipsContent"] = "如果要使用Framework4.0则需要用Web文件夹下的web4.0.config替换原有web.config";
                }
            }
            else
            {
                isError = true;

                FrameworkVersiontd.Attributes["class"] = "detectionError-font";
                FrameworkExamine.Text = "需要安装Framework3.5 sp1或以上版本";
                FrameworkStatus.Text = "失败";
                FrameworkVersion.Attributes["class"] = "detectionError";
            }

            // A missing web.config throws outside the try block below, so it ends the request with
            // an error instead of marking the row as failed.
            FileInfo info = new FileInfo(Server.MapPath("~/web.config"));
            if (!info.Exists)
                throw new Exception(string.Format("文件 : {0} 不存在", Server.MapPath("~/web.config")));
            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(info.FullName);
            //HttpModules 只有部署到IIS7才启用
			
            try
            {
                // Only the first httpModules element found anywhere in the document is examined;
                // any exception in this block, including a missing element or a failed save, marks
                // the row as failed.
                XmlNode xn = xdoc.SelectSingleNode("//httpModules");
                if (xn.HasChildNodes)
                {
                    // ChildNodes is a live list, so removing an entry shifts the ones after it;
                    // the loop breaks right after the first add named DalroNiaModule, so at most
                    // one entry is removed.
                    for (int i = 0; i < xn.ChildNodes.Count; i++)
                    {
                        XmlNode node = xn.ChildNodes[i];
                        if (node.Name == "add")
                        {
                            if (node.Attributes.GetNamedItem("name").Value == "DalroNiaModule")
                            {
                                xn.RemoveChild(node);
                                break;
                            }
                        }
                    }
                }

                // The save runs even when nothing was removed, so it also serves as the
                // write-access check for web.config.
                xdoc.Save(info.FullName);
                WebConfigExamine.Text = "~/Web.Config 检测";
                WebConfigStatus.Text = "成功";
                WebConfigtd.Attributes["class"] = "";
                WebConfigSpan.Attributes["class"] = "detectionright";
            }
            catch
            {
                isError = true;
                WebConfigtd.Attributes["class"] = "detectionError-font";
                WebConfigExamine.Text = "请取消 ~/Web.Config 的只读属性并为相关账号配置权限！";
                WebConfigStatus.Text = "失败";
                WebConfigSpan.Attributes["class"] = "detectionError";
            }
            // On any failure the user can only run the checks again, and isTips is set even when
            // no TipsContent was stored.
            if (isError)
            {
                ReExamine.Enabled = true;
                NextStep.Visible = false;
                Session["isTips"] = true;
            }
            else
            {
                ReExamine.Enabled = false;
                NextStep.Visible = true;
            }
        }

        /// <summary>
        /// An existing folder gets a one-byte file named from the current time, which is written
        /// and then deleted; at 14:05:09.123 the name is test1459123.txt. Any exception there
        /// returns false, but a failing CreateDirectory throws to the caller.
        /// </summary>
        private bool CheckFolderWriteable(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                return true;
            }
            else
            {
                try
                {
                    string strFile = string.Format("{0}/test{1}{2}{3}{4}.txt", path, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, DateTime.Now.Millisecond);
                    FileStream stream = File.Create(strFile);
                    stream.WriteByte(Convert.ToByte(true));
                    stream.Close();
                    File.Delete(strFile);
                    return true;
                }
                catch
                {
                    return false;
                }

            }

        }

        /// <summary>
        /// Redirects to this same page so that every check runs again on a fresh request.
        /// </summary>
        void ReExamine_Click(object sender, EventArgs e)
        {
            this.Page.Response.Redirect("~/Install/Step2.aspx");
        }

        void NextStep_Click(object sender, EventArgs e)
        {
            this.Page.Response.Redirect("~/Install/Step3_1.aspx");
        }
    }
}
