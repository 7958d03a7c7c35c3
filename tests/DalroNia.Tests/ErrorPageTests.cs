using Xunit;

namespace DalroNia.Tests
{
    /// <summary>A PRIBENIXException thrown in a request reaches the error page through ExceptionModule.</summary>
    [Collection("Site")]
    public class ErrorPageTests
    {
        /// <summary>
        /// Taking the fixture makes xUnit install the shared site before this test runs; the
        /// instance is not kept.
        /// </summary>
        public ErrorPageTests(InstalledSite site)
        {
        }

        [Fact]
        public void UnknownUserDomain_GoesToTheErrorPage()
        {
            var browser = new WebClient(InstalledSite.BaseUrl);
            browser.Get("u/nosuchuser");
            // An unknown user domain must redirect to this exception page, not render a user page.
            Assert.Equal("/ShowExceptionMessage/4", browser.Url.AbsolutePath);
            Assert.Contains("用户不存在", browser.Html);
        }
    }
}
