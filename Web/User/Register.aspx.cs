/*
 * Registers a personal user account from the form fields and reports the result. A password
 * mismatch or a failed creation shows a localized message, and success redirects to the login page
 * with registered=1.
 */
using System;
using System.Web.UI.WebControls;

using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Web
{
    /// <summary>
    /// 注册页（~/User/Register.aspx），注册成功后转到登录页
    /// </summary>
    public class Register : System.Web.UI.Page
    {
        protected Literal Message;
        protected TextBox UserName;
        protected TextBox Password;
        protected TextBox ConfirmPassword;
        protected TextBox Email;
        protected Button RegisterButton;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The handler is attached on every load, including postbacks, which is when the
            // button's click is raised.
            RegisterButton.Click += new EventHandler(RegisterButton_Click);
        }

        void RegisterButton_Click(object sender, EventArgs e)
        {
            string language = Globals.GetCurrentUserLanguage();
            // This is checked before anything is created; passwords are compared as typed,
            // untrimmed, while user name and email are trimmed.
            if (Password.Text != ConfirmPassword.Text)
            {
                Message.Text = ResourceManager.GetString("Message_PasswordNotMatch", language);
                return;
            }

            User user = new User();
            user.UserName = UserName.Text.Trim();
            user.PrivateEmail = Email.Text.Trim();
            user.UserType = UserTypes.Person;

            switch (Users.CreateUser(user, Password.Text))
            {
                case CreateUserStatuses.Created:
                    Response.Redirect(SiteUrls.Instance().Login() + "?registered=1");
                    break;
                case CreateUserStatuses.DuplicateUserName:
                    Message.Text = ResourceManager.GetString("Message_DuplicateUserName", language);
                    break;
                // Every status other than Created and DuplicateUserName gets the same invalid user
                // name or password message.
                default:
                    Message.Text = ResourceManager.GetString("Message_InvalidUserNameOrPassword", language);
                    break;
            }
        }
    }
}
