namespace DalroNia.Web.Install
{
    public partial class Step2
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl WebConfigSpan;
        protected global::System.Web.UI.WebControls.Literal WebConfigExamine;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell WebConfigtd;
        protected global::System.Web.UI.WebControls.Literal WebConfigStatus;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl UploadsSpan;
        protected global::System.Web.UI.WebControls.Literal UploadsExamine;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell Uploadstd;
        protected global::System.Web.UI.WebControls.Literal UploadsStatus;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl LogsSpan;
        protected global::System.Web.UI.WebControls.Literal LogsExamine;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell LogsTd;
        protected global::System.Web.UI.WebControls.Literal LogsStatus;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl HttpCacheSpan;
        protected global::System.Web.UI.WebControls.Literal HttpCacheExamine;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell HttpCacheTd;
        protected global::System.Web.UI.WebControls.Literal HttpCacheStatus;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl IndexFilesSpan;
        protected global::System.Web.UI.WebControls.Literal IndexFilesExamine;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell IndexFilestd;
        protected global::System.Web.UI.WebControls.Literal IndexFilesStatus;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl FrameworkVersion;
        protected global::System.Web.UI.WebControls.Literal FrameworkExamine;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell FrameworkVersiontd;
        protected global::System.Web.UI.WebControls.Literal FrameworkStatus;
        protected global::System.Web.UI.WebControls.LinkButton ReExamine;
        protected global::System.Web.UI.WebControls.LinkButton NextStep;
    }
}
