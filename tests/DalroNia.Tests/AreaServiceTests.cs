/*
 * Checks the region web service over HTTP: the root list must hold a province but not its cities,
 * and asking for that province's children must give its cities but neither the province itself nor
 * a lower level. The service returns the list as escaped markup inside its result, so the
 * assertions match escaped tags.
 */
using System.Collections.Generic;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>The region drop-downs' web service (AreaServices.cs) at ~/Services/AreaService.asmx.</summary>
    [Collection("Site")]
    public class AreaServiceTests
    {
        public AreaServiceTests(InstalledSite site)
        {
        }

        [Fact]
        public void RootAndChildAreas_AnswerFromTheAreasTable()
        {
            var browser = new WebClient(InstalledSite.BaseUrl);
            string roots = browser.Post("Services/AreaService.asmx/GetRootAreas", new Dictionary<string, string>());
            Assert.Contains("&lt;id&gt;440000&lt;/id&gt;&lt;name&gt;广东省&lt;/name&gt;", roots);
            Assert.DoesNotContain("广州市", roots);

            string children = browser.Post("Services/AreaService.asmx/GetChildAreas", new Dictionary<string, string> { { "parentAreaID", "440000" } });
            Assert.Contains("&lt;id&gt;440100&lt;/id&gt;&lt;name&gt;广州市&lt;/name&gt;", children);
            Assert.DoesNotContain("广东省", children);
            Assert.DoesNotContain("天河区", children);
        }
    }
}
