namespace DalroNia.Web.Install
{
    public partial class Step3_1
    {
        protected global::System.Web.UI.WebControls.TextBox DBServerIP;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredDBServerIP;
        protected global::System.Web.UI.WebControls.TextBox DBName;
        protected global::System.Web.UI.WebControls.CheckBox createNewDataBase;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredDBName;
        protected global::System.Web.UI.WebControls.TextBox DBOwner;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredDBOwner;
        protected global::System.Web.UI.WebControls.TextBox DBOwenerPassWord;
        protected global::System.Web.UI.WebControls.CheckBox isExpressly;
        protected global::System.Web.UI.WebControls.Literal Errors;
        protected global::System.Web.UI.WebControls.TextBox connectionStringText;
        protected global::System.Web.UI.WebControls.LinkButton nextStep;
    }
}
