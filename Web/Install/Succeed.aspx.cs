/*
 * Last install page; clicking ViewSite sends the browser to the site home page, Default.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace DalroNia.Web.Install
{
    public partial class Succeed : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The handler is attached on every load because attached events are not kept between
            // requests.
            ViewSite.Click += new EventHandler(ViewSite_Click);
        }

        void ViewSite_Click(object sender, EventArgs e)
        {
           this.Page.Response.Redirect("~/Default.aspx");
        }
    }
}
