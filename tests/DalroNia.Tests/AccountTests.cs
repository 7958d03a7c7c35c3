/*
 * Checks sign-in on the public login page and on the manage login, registration, and the refusal
 * of banned users. Each test drives the installed site through its own client, then asserts on the
 * URL and HTML it ends on. The site's response to a refused sign-in is the same message in every
 * case: a wrong password, a non-administrator at the manage login, or a banned account.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Net;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>Sign-in, registration and the manage login, on the site the wizard installed.</summary>
    [Collection("Site")]
    public class AccountTests
    {
        /// <summary>
        /// Taking InstalledSite makes xUnit create the collection's shared site before any test
        /// here runs. The tests then reach it only through its static members.
        /// </summary>
        public AccountTests(InstalledSite site)
        {
        }

        [Fact]
        public void Admin_SignsIn_AtTheLoginPage_AndAWrongPasswordIsRefused()
        {
            var browser = new WebClient(InstalledSite.BaseUrl);
            // A wrong password leaves the browser on the login page, showing the error text.
            browser.SignIn("User/login.aspx", InstalledSite.AdminName, "wrong");
            Assert.Equal("/User/login.aspx", browser.Url.AbsolutePath);
            Assert.Contains("用户名或密码错误", browser.Html);

            // An off-site ReturnUrl is not followed. A correct sign-in lands on the site root
            // instead of example.com.
            browser.SignIn("User/login.aspx?ReturnUrl=http%3a%2f%2fexample.com%2f", InstalledSite.AdminName, InstalledSite.AdminPassword);
            Assert.Equal("/", browser.Url.AbsolutePath);

            // A local ReturnUrl is honoured, and the banner naming the administrator shows whose
            // session this is.
            browser.SignIn("User/login.aspx?ReturnUrl=%2fManage%2fDefault.aspx", InstalledSite.AdminName, InstalledSite.AdminPassword);
            Assert.Equal("/Manage/Default.aspx", browser.Url.AbsolutePath);
            Assert.Contains("管理员：" + InstalledSite.AdminName, browser.Html);
        }

        [Fact]
        public void Anonymous_IsSentToTheManageLogin_AndBackAfterSignIn()
        {
            var browser = new WebClient(InstalledSite.BaseUrl);
            // An anonymous request is redirected to the manage login. Its path and query are kept
            // in loginUrl and reused for both posts below.
            browser.Get("Manage/Default.aspx");
            Assert.Equal("/Manage/Manage.aspx/ManageLogin", browser.Url.AbsolutePath);

            string loginUrl = browser.Url.PathAndQuery;
            // The form fields are posted directly, with returnUrl pointing back to the page first
            // asked for.
            browser.Post(loginUrl, new Dictionary<string, string> { { "userName", InstalledSite.AdminName }, { "password", "wrong" }, { "returnUrl", "/Manage/Default.aspx" } });
            Assert.Contains("用户名或密码错误", browser.Html);

            browser.Post(loginUrl, new Dictionary<string, string> { { "userName", InstalledSite.AdminName }, { "password", InstalledSite.AdminPassword }, { "returnUrl", "/Manage/Default.aspx" } });
            Assert.Equal("/Manage/Default.aspx", browser.Url.AbsolutePath);
            Assert.Contains("后台管理", browser.Html);
        }

        [Fact]
        public void NewUser_Registers_ThenSignsIn_ButNotIntoManage_AndATakenNameIsRefused()
        {
            var browser = new WebClient(InstalledSite.BaseUrl);
            // A successful registration ends on the login page.
            browser.Register("alice", "secret1");
            Assert.Equal("/User/login.aspx", browser.Url.AbsolutePath);

            // The same name with another password is still refused, so the check is on the name
            // alone.
            browser.Register("alice", "other1");
            Assert.Equal("/User/Register.aspx", browser.Url.AbsolutePath);
            Assert.Contains("该用户名已被使用", browser.Html);

            browser.SignIn("User/login.aspx?ReturnUrl=%2fDefault.aspx", "alice", "secret1");
            Assert.Equal("/Default.aspx", browser.Url.AbsolutePath);

            // A signed-in ordinary user is sent to the manage login just like an anonymous
            // visitor.
            browser.Get("Manage/Default.aspx");
            Assert.Equal("/Manage/Manage.aspx/ManageLogin", browser.Url.AbsolutePath);
        }

        [Fact]
        public void ManageLogin_RefusesNonAdministrators_AndSendsOffSiteReturnUrlsHome()
        {
            var browser = new WebClient(InstalledSite.BaseUrl);
            browser.Register("dave", "secret4");
            // A valid non-administrator is refused with the same message as a wrong password.
            browser.Post("Manage/Manage.aspx/ManageLogin", new Dictionary<string, string> { { "userName", "dave" }, { "password", "secret4" }, { "returnUrl", "/Manage/Default.aspx" } });
            Assert.Equal("/Manage/Manage.aspx/ManageLogin", browser.Url.AbsolutePath);
            Assert.Contains("用户名或密码错误", browser.Html);

            // An off-site returnUrl after a correct administrator login ends at
            // /Manage/Default.aspx.
            browser.Post("Manage/Manage.aspx/ManageLogin", new Dictionary<string, string> { { "userName", InstalledSite.AdminName }, { "password", InstalledSite.AdminPassword }, { "returnUrl", "http://example.com/" } });
            Assert.Equal("/Manage/Default.aspx", browser.Url.AbsolutePath);
        }

        [Fact]
        public void BannedUser_CannotSignIn()
        {
            var browser = new WebClient(InstalledSite.BaseUrl);
            browser.Register("erin", "secret5");
            // The ban is written straight to pribenix_Users, by name, between registration and
            // sign-in.
            using (var connection = new SqlConnection(InstalledSite.ConnectionString))
            {
                connection.Open();
                new SqlCommand("update pribenix_Users set IsBanned = 1 where UserName = 'erin'", connection).ExecuteNonQuery();
            }

            // With the right password, a banned user still stays on the login page with the usual
            // refusal.
            browser.SignIn("User/login.aspx?ReturnUrl=%2fDefault.aspx", "erin", "secret5");
            Assert.Equal("/User/login.aspx", browser.Url.AbsolutePath);
            Assert.Contains("用户名或密码错误", browser.Html);
        }
    }
}
