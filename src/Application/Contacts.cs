/*
 * Builds an address-book Contact from one user's profile as another user sees it. Each
 * privacy-guarded field is copied only when Privacys.Validate allows the viewer that profile item.
 * Common fields are copied first, then person or company fields chosen by UserType, with area IDs
 * resolved to area names through Areas.
 */
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Application {
    public static class Contacts {
        public static Contact ConvertUserToContact(User user , User toUser) {
            Contact ct = new Contact();
            ct.DisplayName = user.DisplayName;
            ct.Nickname = user.NickName;
            // Each guard passes the profile owner's ID, the viewing user and one item key. A field
            // whose check fails is simply left unset on the contact.
            if (Privacys.Validate(user.UserID, toUser, PrivacyItemKeys.Instance().UserProfile_Email()))
                ct.PersonEmail = user.PublicEmail;
            if (Privacys.Validate(user.UserID, toUser, PrivacyItemKeys.Instance().UserProfile_Mobile()))
                ct.Mobile = user.Mobile;
            if (Privacys.Validate(user.UserID, toUser, PrivacyItemKeys.Instance().UserProfile_Msn()))
                ct.MsnIM = user.MsnIM;
            if (Privacys.Validate(user.UserID, toUser, PrivacyItemKeys.Instance().UserProfile_YahooIM()))
                ct.YahooIM = user.YahooIM;
            if (Privacys.Validate(user.UserID, toUser, PrivacyItemKeys.Instance().UserProfile_QQ()))
                ct.QQIM = user.QQIM;
            if (Privacys.Validate(user.UserID, toUser, PrivacyItemKeys.Instance().UserProfile_Skype()))
                ct.SkypeIM = user.SkypeIM;
            // The remark records the current site name, and DateCreated uses local time.
            ct.Remark = string.Format("from: {0}",  SiteSettingsManager.GetSiteSettings().SiteName);
            ct.DateCreated = System.DateTime.Now;
            // Users that are neither Person nor Company get only the common fields set above.
            if (user.UserType == UserTypes.Person) {
                // The cast relies on UserType matching the runtime type; a mismatch throws
                // InvalidCastException.
                PersonUser personUser = (PersonUser)user;
                ct.Gender = personUser.Gender;
                if (Privacys.Validate(user.UserID, toUser, PrivacyItemKeys.Instance().UserProfile_PersonalContactInfo())) {
                    ct.HomeTel = personUser.HomeTel;
                    ct.HomeFax = personUser.HomeFax;
                    ct.PersonAddress = personUser.PersonAddress;
                    ct.PersonPostcode = personUser.PersonPostcode;
                }
                var personNowArea=Areas.GetArea(personUser.NowAreaID);
                // When no area is found for the ID, PersonArea stays unset.
                if(personNowArea!=null)
                    ct.PersonArea = Areas.GetArea(personUser.NowAreaID).Name;
                ct.PersonWebAddress = personUser.PersonalHomepage;

                // The whole business group shares one privacy item. Company area, postcode and web
                // address below are copied without a check.
                if (Privacys.Validate(user.UserID, toUser, PrivacyItemKeys.Instance().UserProfile_BusinessContactInfo())) {
                    ct.Title = personUser.Title;
                    ct.CompanyName = personUser.CompanyName;
                    ct.WorkTel = personUser.WorkTel;
                    ct.CompanyFax = personUser.CompanyFax;
                    ct.CompanyAddress = personUser.CompanyAddress;
                }
                var personCompany = Areas.GetArea(personUser.CompanyAreaID);
                if (personCompany != null)
                    ct.CompanyArea = personCompany.Name;
                ct.CompanyPostcode = personUser.CompanyPostcode;
                ct.CompanyWebAddress = personUser.CompanyWebAddress;
            } else if (user.UserType == UserTypes.Company) {
                CompanyUser companyUser = (CompanyUser)user;
                ct.WorkTel = companyUser.LinkTel;
                // The company's link person, when present, replaces the display name copied
                // earlier.
                if (!string.IsNullOrEmpty(companyUser.Linkman))
                    ct.DisplayName = companyUser.Linkman;
                ct.Title = companyUser.LinkmanDuty;
                ct.CompanyFax = companyUser.Fax;

                var companyArea = Areas.GetArea(companyUser.AreaID);
                if (companyArea != null)
                    ct.CompanyArea = companyArea.Name;
                ct.CompanyAddress = companyUser.Address;
                ct.CompanyPostcode = companyUser.Postcode;
                ct.CompanyWebAddress = companyUser.PersonalHomepage;
            }
            return ct;
        }
    }
}
