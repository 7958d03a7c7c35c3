using System;
using System.Web.Mvc;
using System.Web.Security;
using System.Web.UI.WebControls;

using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Web
{
    /// <summary>
    /// 登录页（~/User/login.aspx），成功后返回 ReturnUrl
    /// </summary>
    public class Login : System.Web.UI.Page
    {
        protected Literal Message;
        protected TextBox UserName;
        protected TextBox Password;
        protected CheckBox RememberMe;
        protected Button LoginButton;

        protected void Page_Load(object sender, EventArgs e)
        {
            LoginButton.Click += new EventHandler(LoginButton_Click);
            // Only the presence of the registered flag is tested, not its value, and only on the
            // first request.
            if (!IsPostBack && Request.QueryString["registered"] != null)
                Message.Text = ResourceManager.GetString("Message_RegisterSucceed", Globals.GetCurrentUserLanguage());
        }

        void LoginButton_Click(object sender, EventArgs e)
        {
            string userName = UserName.Text.Trim();
            if (Users.ValidUser(userName, Password.Text) != LoginUserStatuses.Successful)
            {
                Message.Text = ResourceManager.GetString("Message_LoginFailed", Globals.GetCurrentUserLanguage());
                return;
            }
            // The cookie carries the user name as stored, read back through GetUser, rather than
            // the text typed into the box.
            FormsAuthentication.SetAuthCookie(Users.GetUser(userName, false).UserName, RememberMe.Checked);
            string returnUrl = Request.QueryString["ReturnUrl"];
            // A missing, empty or non-local ReturnUrl falls back to the home page, so this
            // redirect stays within the site.
            if (string.IsNullOrEmpty(returnUrl) || !new UrlHelper(Request.RequestContext).IsLocalUrl(returnUrl))
                returnUrl = SiteUrls.Instance().Home();
            Response.Redirect(returnUrl);
        }
    }
}
