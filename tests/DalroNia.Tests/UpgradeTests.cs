/*
 * Runs the database upgrade page from a state lacking the column its script adds, and checks the
 * success and clean pages afterwards.
 */
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>The v3.1 to v3.2 upgrade pages under ~/Upgrade/.</summary>
    [Collection("Site")]
    public class UpgradeTests
    {
        public UpgradeTests(InstalledSite site)
        {
        }

        [Fact]
        public void Upgrade_RunsTheScript_AndReachesTheSuccessPage_ThenCleanShowsItsMessage()
        {
            // Ensures the table exists and lacks HasLogo, so the upgrade script has the column to
            // add on every run.
            MessageCenterTests.Scalar("create table if not exists pribenix_Clubs (ClubID int not null primary key)");
            MessageCenterTests.Scalar("alter table pribenix_Clubs drop column if exists HasLogo");

            var admin = new WebClient(InstalledSite.BaseUrl);
            admin.Get("Upgrade/upgradeDatabase.aspx");
            admin.PostBack("UpgradeButton");
            Assert.Equal("/Upgrade/success.aspx", admin.Url.AbsolutePath);
            Assert.Contains("升级成功", admin.Html);
            // Exactly one HasLogo column in the current database proves the script ran.
            Assert.Equal(1, (int)MessageCenterTests.Scalar("select count(*) from information_schema.COLUMNS where TABLE_SCHEMA = database() and TABLE_NAME = 'pribenix_Clubs' and COLUMN_NAME = 'HasLogo'"));

            Assert.Contains("旧数据成功转换到新版本", admin.Get("Upgrade/clean.aspx"));
        }
    }
}
