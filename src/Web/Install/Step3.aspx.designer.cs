namespace DalroNia.Web.Install
{
    public partial class Step3
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox DBServerIP;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredDBServerIP;
        protected global::System.Web.UI.WebControls.RadioButton NotCreated;
        protected global::System.Web.UI.WebControls.RadioButton DBCreated;
        protected global::System.Web.UI.WebControls.TextBox DBName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredDBName;
        protected global::System.Web.UI.WebControls.TextBox DBOwner;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredDBOwner;
        protected global::System.Web.UI.WebControls.TextBox DBOwenerPassWord;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredDBOwenerPassWord;
        protected global::System.Web.UI.WebControls.TextBox SiteAdminName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredSiteAdminName;
        protected global::System.Web.UI.WebControls.Literal Errors;
        protected global::System.Web.UI.WebControls.LinkButton InstallNow;
    }
}
