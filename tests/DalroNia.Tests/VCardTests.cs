/*
 * Gives one user a display name, a public email and two phone numbers, with privacy levels on
 * email and mobile. It then downloads the vCard anonymously and as a signed-in user to see which
 * fields each one gets.
 */
using System.Net;
using Xunit;

namespace DalroNia.Tests
{
    /// <summary>~/services/DownloadVCard.ashx?UserID= gives a user's vCard with the fields the user's privacy settings show the visitor.</summary>
    [Collection("Site")]
    public class VCardTests
    {
        public VCardTests(InstalledSite site)
        {
        }

        [Fact]
        public void DownloadVCard_ShowsOnlyWhatThePrivacySettingsAllow_AndAnswers404ForAnUnknownUser()
        {
            var viewer = new WebClient(InstalledSite.BaseUrl);
            viewer.Register("vince", "secret7");
            viewer.Register("viewer7", "secret7");
            viewer.SignIn("User/login.aspx", "viewer7", "secret7");
            int userID = (int)ClubDomainTests.Sql("select UserID from pribenix_Users where UserName = 'vince'");
            ClubDomainTests.Sql("update pribenix_Users set DisplayName = 'Vince V', PublicEmail = 'vince@example.com' where UserID = " + userID);
            // The upsert here and the insert ignore below let the test run again over rows left by
            // an earlier run.
            ClubDomainTests.Sql("insert into pribenix_PersonUsers (UserID, Mobile, HomeTel) values (" + userID + ", '13800000007', '010-7777') on duplicate key update Mobile = '13800000007', HomeTel = '010-7777'");
            // Home phone gets no privacy row. By the asserts below, level 1 hides mobile from
            // anonymous visitors only, and level 2 hides email from the signed-in viewer too.
            ClubDomainTests.Sql("insert ignore into pribenix_UserPrivacySettings (UserID, ItemKey, PrivacyLevel) values (" + userID + ", 'UserProfile_Email', 2), (" + userID + ", 'UserProfile_Mobile', 1)");

            var anonymous = new WebClient(InstalledSite.BaseUrl);
            anonymous.Get("services/DownloadVCard.ashx?UserID=" + userID);
            Assert.StartsWith("text/x-vcard", anonymous.ContentType);
            Assert.Contains("BEGIN:VCARD", anonymous.Html);
            Assert.Contains("FN:Vince V", anonymous.Html);
            Assert.Contains("010-7777", anonymous.Html);
            Assert.DoesNotContain("13800000007", anonymous.Html);
            Assert.DoesNotContain("vince@example.com", anonymous.Html);

            viewer.Get("services/DownloadVCard.ashx?UserID=" + userID);
            Assert.Contains("13800000007", viewer.Html);
            Assert.DoesNotContain("vince@example.com", viewer.Html);

            // No user has id 999999, so the handler answers NotFound.
            anonymous.Get("services/DownloadVCard.ashx?UserID=999999");
            Assert.Equal(HttpStatusCode.NotFound, anonymous.Status);
        }
    }
}
