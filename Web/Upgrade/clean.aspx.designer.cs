namespace DalroNia.Web.upgrade
{
    public partial class Clean
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Literal ExecuteResult;
        protected global::System.Web.UI.WebControls.HyperLink NextButton;
    }
}
