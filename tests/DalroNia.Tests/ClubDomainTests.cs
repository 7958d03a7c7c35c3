/*
 * Exercises the club space served at c/{domain} against an installed site. The constructor seeds a
 * club owned by the admin user, a forum section group for it and an admin membership. Each test
 * then drives a WebClient and checks the landing URL, the page text and the database rows. Sql is
 * the shared helper that runs one statement and returns its scalar result. Tests that need other
 * clubs seed them inline with the same duplicate-proof inserts.
 */
using System.Data.SqlClient;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>The club space ~/c/{club} of a club made in the database, and the visits ClubMemberVisitAndClubDomainHitTime records.</summary>
    [Collection("Site")]
    public class ClubDomainTests
    {
        /// <summary>
        /// xUnit builds a fresh instance for every test, so this seeding runs before each one.
        /// "insert ignore" and the "not exists" guard keep repeated runs from adding duplicate
        /// clubs, groups or memberships.
        /// </summary>
        public ClubDomainTests(InstalledSite site)
        {
            Sql("insert ignore into pribenix_Clubs (ClubName, DomainName, OwnerUserID) select 'Club Seven', 'club7', UserID from pribenix_Users where UserName = 'admin'");
            Sql("insert into pribenix_ForumSectionGroups (OwnerID, GroupName, PresentAreaID) select c.ClubID, 'Club Seven', 3 from pribenix_Clubs c where c.DomainName = 'club7' and not exists (select 1 from pribenix_ForumSectionGroups g where g.OwnerID = c.ClubID and g.PresentAreaID = 3)");
            // The admin's membership starts with a very old last-visit time, so the home test can
            // prove that a visit overwrote it.
            Sql("insert ignore into pribenix_ClubMembers (ClubID, UserID, MemberRole, LastVisitTime) select c.ClubID, u.UserID, 3, '2001-01-01' from pribenix_Clubs c, pribenix_Users u where c.DomainName = 'club7' and u.UserName = 'admin'");
        }

        /// <summary>
        /// Opens a new connection per call and returns ExecuteScalar's value, the first column of
        /// the first row. Callers cast it to int, so any query they cast must yield an integer.
        /// </summary>
        internal static object Sql(string sql)
        {
            using (var connection = new SqlConnection(InstalledSite.ConnectionString))
            {
                connection.Open();
                return new SqlCommand(sql, connection).ExecuteScalar();
            }
        }

        [Fact]
        public void Home_ShowsTheClubAndItsMembers_CountsTheHit_AndSetsTheVisitingMembersLastVisit()
        {
            // Read before the visit so the assertion below checks an increase of exactly one,
            // whatever count earlier runs left.
            int hitsBefore = (int)Sql("select HitTimes from pribenix_Clubs where DomainName = 'club7'");

            var admin = new WebClient(InstalledSite.BaseUrl);
            admin.SignIn("User/login.aspx", InstalledSite.AdminName, InstalledSite.AdminPassword);
            admin.Get("c/club7");

            Assert.Equal("/c/club7", admin.Url.AbsolutePath);
            Assert.Contains("<h1>Club Seven</h1>", admin.Html);
            Assert.Contains(InstalledSite.AdminName + " (ClubOwner)", admin.Html);
            Assert.Equal(hitsBefore + 1, (int)Sql("select HitTimes from pribenix_Clubs where DomainName = 'club7'"));
            // No membership row of club7 may still carry a last-visit time before the cutoff. That
            // holds only if the admin's seeded old value was replaced during the request.
            Assert.Equal(0, (int)Sql("select count(*) from pribenix_ClubMembers m join pribenix_Clubs c on c.ClubID = m.ClubID where c.DomainName = 'club7' and m.LastVisitTime < '2002-01-01'"));

            // The numeric form of the address, built from the club's ID, must redirect to the
            // club's domain path.
            admin.Get("c/ShowClubWithClubID/" + (int)Sql("select ClubID from pribenix_Clubs where DomainName = 'club7'"));
            Assert.Equal("/c/club7", admin.Url.AbsolutePath);
        }

        [Fact]
        public void ClubWaitingForAudit_IsClosedToVisitors()
        {
            // This club gets AuditingStatus 20 and no owner, and an anonymous request for it must
            // end on error page 2.
            Sql("insert ignore into pribenix_Clubs (ClubName, DomainName, AuditingStatus) values ('Club Pending', 'clubpending', 20)");
            Sql("insert into pribenix_ForumSectionGroups (OwnerID, PresentAreaID) select c.ClubID, 3 from pribenix_Clubs c where c.DomainName = 'clubpending' and not exists (select 1 from pribenix_ForumSectionGroups g where g.OwnerID = c.ClubID and g.PresentAreaID = 3)");

            var browser = new WebClient(InstalledSite.BaseUrl);
            browser.Get("c/clubpending");
            Assert.Equal("/ShowExceptionMessage/2", browser.Url.AbsolutePath);
        }

        [Fact]
        public void PrivateClub_SendsVisitorsToSignIn_AndSignedInNonMembersToTheErrorPage()
        {
            // IsPublic 0 makes the club private. Each seeded club also gets a forum section group,
            // as the constructor gives club7.
            Sql("insert ignore into pribenix_Clubs (ClubName, DomainName, IsPublic) values ('Club Private', 'clubprivate', 0)");
            Sql("insert into pribenix_ForumSectionGroups (OwnerID, PresentAreaID) select c.ClubID, 3 from pribenix_Clubs c where c.DomainName = 'clubprivate' and not exists (select 1 from pribenix_ForumSectionGroups g where g.OwnerID = c.ClubID and g.PresentAreaID = 3)");

            var browser = new WebClient(InstalledSite.BaseUrl);
            browser.Get("c/clubprivate");
            Assert.Equal("/User/login.aspx", browser.Url.AbsolutePath);

            // A freshly registered user is signed in but is not a member, so the request ends on
            // an error page, and that page must not contain the club's name.
            browser.Register("outsider7", "secret7");
            browser.SignIn("User/login.aspx", "outsider7", "secret7");
            browser.Get("c/clubprivate");
            Assert.StartsWith("/ShowExceptionMessage/", browser.Url.AbsolutePath);
            Assert.DoesNotContain("Club Private", browser.Html);
        }

        [Fact]
        public void UnknownClub_GoesToTheErrorPage()
        {
            var browser = new WebClient(InstalledSite.BaseUrl);
            browser.Get("c/nosuchclub");
            Assert.Equal("/ShowExceptionMessage/5", browser.Url.AbsolutePath);
        }
    }
}
