using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using Xunit;

namespace DalroNia.Tests
{
    using File = System.IO.File;
    /// <summary>
    /// The site started by host/start (host/test starts it), installed once by its own install wizard
    /// over HTTP on an empty database, as a new user does it. Job tests of every application reuse it.
    /// web.config, which the wizard writes, is put back afterwards.
    /// </summary>
    public class InstalledSite : IDisposable
    {
        public static readonly string BaseUrl = "http://127.0.0.1:" + Setting("SITE_PORT", "8080") + "/";
        public static readonly string Server = "127.0.0.1," + Setting("SQLSERVER_STANDIN_PORT", "1433");
        public static readonly string Owner = Setting("DB_OWNER", "sa");
        public static readonly string Password = Setting("DB_PASSWORD", "pribenix");
        public const string DatabaseName = "pribenix_test";
        public const string AdminName = "admin";
        public const string AdminPassword = "pribenix";

        private readonly string webConfigPath;
        private readonly string webConfig;

        /// <summary>Address of each page the wizard went through, in order.</summary>
        public readonly List<string> Pages = new List<string>();

        /// <summary>What Step2 showed.</summary>
        public readonly string Step2Html;

        /// <summary>The page the wizard ended on.</summary>
        public readonly string HomeHtml;

        public InstalledSite()
        {
            webConfigPath = Path.Combine(Root(), "Web", "web.config");
            webConfig = File.ReadAllText(webConfigPath);

            using (var master = new SqlConnection(MasterConnectionString(Password)))
            {
                master.Open();
                new SqlCommand("drop database if exists [" + DatabaseName + "]", master).ExecuteNonQuery();
            }
            // The indexes of an earlier test database would answer with items the new one lacks.
            foreach (string index in Directory.GetDirectories(Path.Combine(Root(), "Web", "IndexFiles")))
                Directory.Delete(index, true);

            var browser = new WebClient(BaseUrl);
            browser.Get("Install/Install.aspx");
            Pages.Add(browser.Url.AbsolutePath);
            browser.PostBack("NextStep");
            Pages.Add(browser.Url.AbsolutePath);
            Step2Html = browser.Html;
            browser.PostBack("NextStep");
            Pages.Add(browser.Url.AbsolutePath);
            browser.PostBack("nextStep", new Dictionary<string, string>
            {
                { "DBServerIP", Server }, { "DBName", DatabaseName }, { "createNewDataBase", "on" },
                { "DBOwner", Owner }, { "DBOwenerPassWord", Password }
            });
            Pages.Add(browser.Url.PathAndQuery);
            browser.PostBack("InstallNow", new Dictionary<string, string> { { "SiteAdminName", AdminName } });
            Pages.Add(browser.Url.AbsolutePath);
            HomeHtml = browser.PostBack("ViewSite");
            Pages.Add(browser.Url.AbsolutePath);
        }

        public static string ConnectionString
        {
            get { return string.Format("server={0};uid={1};pwd={2};database={3}", Server, Owner, Password, DatabaseName); }
        }

        public static string MasterConnectionString(string password)
        {
            return string.Format("server={0};uid={1};pwd={2}", Server, Owner, password);
        }

        /// <summary>The web root (Web).</summary>
        public static string WebRoot
        {
            get { return Path.Combine(Root(), "Web"); }
        }

        public string InstalledWebConfig
        {
            get { return File.ReadAllText(webConfigPath); }
        }

        public void Dispose()
        {
            File.WriteAllText(webConfigPath, webConfig);
        }

        private static string Setting(string name, string defaultValue)
        {
            return Environment.GetEnvironmentVariable(name) ?? defaultValue;
        }

        internal static string Root()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "DalroNia.csproj")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }

    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<InstalledSite>
    {
    }
}
