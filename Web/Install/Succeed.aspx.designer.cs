namespace DalroNia.Web.Install
{
    public partial class Succeed
    {
        protected global::System.Web.UI.WebControls.LinkButton ViewSite;
    }
}
