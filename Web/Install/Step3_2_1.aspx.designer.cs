namespace DalroNia.Web.Install
{
    public partial class Step3_2_1
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox SiteAdminName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredSiteAdminName;
        protected global::System.Web.UI.WebControls.Literal Errors;
        protected global::System.Web.UI.WebControls.LinkButton InstallNow;
    }
}
