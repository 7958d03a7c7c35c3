/*
 * Visits the admin's space first anonymously and then as a newly registered, signed-in user,
 * comparing hit and visitor counts before and after. Both visits add a hit, but only the signed-in
 * one adds a visitor row.
 */
using System.Data.SqlClient;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>A user's space at ~/u/{name}: its home, and the visits UserVisitAndUserDomainHitTime records.</summary>
    [Collection("Site")]
    public class UserDomainTests
    {
        public UserDomainTests(InstalledSite site)
        {
        }

        /// <summary>
        /// Casts the first column of the first row to int, so each query must yield an integer.
        /// </summary>
        private static int Scalar(string sql)
        {
            using (var connection = new SqlConnection(InstalledSite.ConnectionString))
            {
                connection.Open();
                return (int)new SqlCommand(sql, connection).ExecuteScalar();
            }
        }

        [Fact]
        public void Home_ShowsTheOwner_CountsEveryVisit_AndRemembersSignedInVisitorsOnly()
        {
            // coalesce gives 0 when the admin has no hit row yet, so the starting count is defined
            // on a first run.
            const string hits = "select coalesce(max(h.HitTimes), 0) from pribenix_UserDomainHits h join pribenix_Users u on u.UserID = h.UserID where u.UserName = 'admin'";
            const string visitors = "select count(*) from pribenix_UserVisits v join pribenix_Users u on u.UserID = v.UserID where u.UserName = 'admin'";
            int hitsBefore = Scalar(hits);
            int visitorsBefore = Scalar(visitors);

            var anonymous = new WebClient(InstalledSite.BaseUrl);
            anonymous.Get("u/" + InstalledSite.AdminName);
            Assert.Equal("/u/" + InstalledSite.AdminName, anonymous.Url.AbsolutePath);
            Assert.Contains("<h1>" + InstalledSite.AdminName + "</h1>", anonymous.Html);
            // The anonymous visit leaves the visitor count unchanged.
            Assert.Equal(visitorsBefore, Scalar(visitors));

            var carol = new WebClient(InstalledSite.BaseUrl);
            carol.Register("carol", "secret3");
            carol.SignIn("User/login.aspx", "carol", "secret3");
            carol.Get("u/" + InstalledSite.AdminName);

            // The anonymous and signed-in visits add two hits.
            Assert.Equal(hitsBefore + 2, Scalar(hits));
            Assert.Equal(visitorsBefore + 1, Scalar(visitors));
        }
    }
}
