namespace DalroNia.Web.Install
{
    public partial class Install
    {
        protected global::System.Web.UI.WebControls.LinkButton NextStep;
    }
}
