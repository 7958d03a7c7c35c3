/*
 * Shows the first installer page and, when its NextStep button is clicked, sends the browser on to
 * the Step2 environment check page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace DalroNia.Web.Install
{
    public partial class Install : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            NextStep.Click += new EventHandler(NextStep_Click);
        }

        void NextStep_Click(object sender, EventArgs e)
        {
           this.Page.Response.Redirect("~/Install/Step2.aspx");
        }
    }
}
