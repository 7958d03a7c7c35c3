/*
 * Checks the result of the one-time install that the shared InstalledSite fixture runs over HTTP,
 * and checks that the database step refuses a wrong owner password. The first test reads only what
 * the fixture recorded: the page paths, the Step2 and home HTML, and the rewritten web.config. It
 * then queries the new database for the admin's role. The second test uses its own WebClient and
 * expects to stay on Step3_1, so the fixture's database is left alone.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>The install wizard: Install, Step2, Step3_1, Step3_2_1, Succeed, then the home page.</summary>
    [Collection("Site")]
    public class InstallTests
    {
        /// <summary>
        /// xUnit builds this fixture once for the "Site" collection and hands the same instance to
        /// every class in it.
        /// </summary>
        private readonly InstalledSite site;

        public InstallTests(InstalledSite site)
        {
            this.site = site;
        }

        [Fact]
        public void Wizard_CreatesDatabase_WritesConnectionStrings_AndCreatesAdmin()
        {
            // The fixture appends a path after each step, so a step that did not move on shows up
            // here as a repeated or missing path.
            Assert.Equal(new[] { "/Install/Install.aspx", "/Install/Step2.aspx", "/Install/Step3_1.aspx",
                "/Install/Step3_2_1.aspx", "/Install/Succeed.aspx", "/Default.aspx" }, site.Pages);
            // Regex.Matches counts every occurrence, so this requires exactly six in Step2Html,
            // not merely one or more.
            Assert.Equal(6, Regex.Matches(site.Step2Html, "成功").Count);
            Assert.Contains("PRIBENIX", site.HomeHtml);

            string webConfig = site.InstalledWebConfig;
            // [^\"]* keeps the match inside this one attribute value, so a database= elsewhere in
            // the file cannot satisfy it.
            Assert.Matches("name=\"writableConnection\" connectionString=\"[^\"]*database=" + InstalledSite.DatabaseName, webConfig);
            Assert.Matches("name=\"readOnlyConnection\" connectionString=\"[^\"]*database=" + InstalledSite.DatabaseName, webConfig);

            using (var connection = new SqlConnection(InstalledSite.ConnectionString))
            {
                connection.Open();
                // A count of exactly one shows the admin account exists and is linked once to the
                // Administrators role through the link table.
                var command = new SqlCommand(
                    "select count(*) from pribenix_Users u join pribenix_UsersInRoles ur on ur.UserID = u.UserID " +
                    "join pribenix_Roles r on r.RoleID = ur.RoleID where u.UserName = @name and r.RoleName = 'Administrators'", connection);
                command.Parameters.AddWithValue("@name", InstalledSite.AdminName);
                Assert.Equal(1, (int)command.ExecuteScalar());
            }
        }

        [Fact]
        public void Step3_1_WrongPassword_ShowsTheErrorAndStays()
        {
            var browser = new WebClient(InstalledSite.BaseUrl);
            browser.Get("Install/Step3_1.aspx");
            // A different database name keeps this failed attempt apart from pribenix_test. The
            // field names, spelling included, must match the inputs the page posts.
            browser.PostBack("nextStep", new Dictionary<string, string>
            {
                { "DBServerIP", InstalledSite.Server }, { "DBName", "pribenix_wrong" }, { "createNewDataBase", "on" },
                { "DBOwner", InstalledSite.Owner }, { "DBOwenerPassWord", "not the password" }
            });

            Assert.Equal("/Install/Step3_1.aspx", browser.Url.AbsolutePath);
            Assert.Matches("<p class=\"error\">[^<]*" + InstalledSite.Owner, browser.Html);
        }
    }
}
