/*
 * When UpgradeButton is clicked, runs the single upgrade script through the base class's
 * ExecuteInFile on the configured writable connection, then redirects to success.aspx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace DalroNia.Web.upgrade
{
    public partial class upgradeDatabase : UpgradePageBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            UpgradeButton.Click += new EventHandler(UpgradeButton_Click);
        }

        void UpgradeButton_Click(object sender, EventArgs e)
        {
            ExecuteResult.Text = string.Empty;

            string result = string.Empty;
            
            try
            {

                // Any exception, including a missing file or a null connection, shows the file
                // path in ExecuteResult and stops without a redirect.
                ExecuteInFile(WritableConnection, Server.MapPath("~/Upgrade/SqlScripts/01_v3.1_to_v3.2_upgrade.sql"));
                ExecuteResult.Text += "升级数据库成功！<br/>";
           }
            catch
            {
                ExecuteResult.Text += "在文件：" + Server.MapPath("~/Upgrade/SqlScripts/01_v3.1_to_v3.2_upgrade.sql") + " 中产生异常。<br/>";
                return;
            
            }

            Response.Redirect("~/Upgrade/success.aspx");
        }
    }
}
