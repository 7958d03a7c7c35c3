/*
 * Shows a message that the old data was converted to the new version and makes the NextButton link
 * visible; no SQL runs here.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

namespace DalroNia.Web.upgrade
{
    public partial class Clean : UpgradePageBase
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            ExecuteResult.Text += "旧数据成功转换到新版本<br/>";
            ExecuteResult.Text += "旧数据成功转换到新版本<br/>";
            NextButton.Visible = true;
        }
    }
}
