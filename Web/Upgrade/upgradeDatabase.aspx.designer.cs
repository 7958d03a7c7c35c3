namespace DalroNia.Web.upgrade
{
    public partial class upgradeDatabase
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl NoticeDiv;
        protected global::System.Web.UI.WebControls.Literal ExecuteResult;
        protected global::System.Web.UI.WebControls.LinkButton UpgradeButton;
    }
}
