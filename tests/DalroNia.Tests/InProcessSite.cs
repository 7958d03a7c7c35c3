using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.Hosting;

namespace DalroNia.Tests
{
    using File = System.IO.File;
    /// <summary>
    /// Lets a test call the web application's classes in the test process, as the site would:
    /// the application's paths point at the web root (so HostingEnvironment.MapPath and
    /// PRIBENIXConfig find PRIBENIX.config, web.config and IndexFiles), with a request on this thread.
    /// Used by tests of classes that no page of the site reaches yet.
    /// </summary>
    public static class InProcessSite
    {
        public static void Enter()
        {
            // The domain data must be set before the HttpContext below is built, so that the
            // request and MapPath take the web root as the application's root.
            AppDomain domain = AppDomain.CurrentDomain;
            domain.SetData(".appDomain", "*");
            domain.SetData(".appPath", WebRoot + "/");
            domain.SetData(".appVPath", "/");
            domain.SetData(".hostingVirtualPath", "/");
            domain.SetData(".hostingInstallDir", RuntimeEnvironment.GetRuntimeDirectory());
            // Output goes to TextWriter.Null and is discarded. HttpContext.Current belongs to this
            // thread only, so Enter must run on the thread that makes the calls.
            HttpContext.Current = new HttpContext(new SimpleWorkerRequest("Default.aspx", string.Empty, TextWriter.Null));
        }

        public static string WebRoot
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                // Walks up from the test output folder to the folder holding DalroNia.csproj. The
                // web root is its Web subfolder.
                while (!File.Exists(Path.Combine(dir, "DalroNia.csproj")))
                    dir = Path.GetDirectoryName(dir);
                return Path.Combine(dir, "Web");
            }
        }
    }
}
