/*
 * Wraps a TunyNet vCard contact behind flat string and date properties, keeping direct references
 * to the sub-objects that each property reads and writes. Building from an existing vCard contact
 * walks it once to find those parts; building from the application Contact copies its fields
 * through the setters. Getters return an empty string or DateTime.MinValue when the backing part
 * is absent. Setters create a missing part on demand through the LazyCreate helpers and attach it
 * to vContact, so the card gains only the parts that are set.
 */
using System;
using System.Collections;
using TunyNet.VCards;
using TunyNet.VCards.Items;

namespace DalroNia.Application
{
    /// <summary>
    /// 直接使用TunyNetVCard.Item不太方便，自动创建ContactItem类。使用该类简化创建和操作过程。
    /// </summary>
    public class VCardWraper
    {
        /// <summary>
        /// The root vCard contact. Each cached part below is either read from it or attached to it,
        /// so the parts stay in step only while changes go through this wrapper.
        /// </summary>
        private TunyNet.VCards.Items.Contact vContact;
        private PersonalIdentity vPID;
        private OrganizationalIdentity vOID;
        private Organization vOrg;

        private Communications vCOMM;

        //Number
        private PhoneNumber vHomeNumber,
                            vWorkNumber,
                            vPagerNumber,
                            vMobileNumber,
                            vFaxNumber;

        //Address
        private Address vWorkAddress, vHomeAddress;
        private EmailAddress vEmail;

        /// <summary>
        /// 从一个空的Contact创建
        /// </summary>
        public VCardWraper()
        {
            vContact = new TunyNet.VCards.Items.Contact();
        }

        /// <summary>
        /// 从已有的Contact创建
        /// </summary>
        /// <param name="ct"></param>
        public VCardWraper(TunyNet.VCards.Items.Contact ct)
        {
            vContact = ct;
            // Only the parts present on the card are captured; absent parts stay null until a
            // setter creates them.
            if (ct.HasPersonalIdentity())
            { 
                vPID = ct.PersonalIdentity; 
            }

            if (ct.HasOrganizationalIdentity())
            {
                vOID = ct.OrganizationalIdentity;
                if (vOID.HasOrganization())
                {
                    vOrg = vOID.Organization;
                }
            }

            if (ct.HasCommunications())
            {
                vCOMM = ct.Communications;
                ArrayList numbers = vCOMM.PhoneNumbers;
                for (int i = 0; i < numbers.Count; i++)
                {
                    PhoneNumber number = (PhoneNumber)numbers[i];
                    // Each number goes to the first matching slot in the order Home, Work, Pager,
                    // Fax, Cellular, so a number flagged both Home and Work counts as home. A
                    // later number of the same kind replaces an earlier one, so the last one wins.
                    if (number.Home) { 
                        vHomeNumber = number; 
                    }
                    else if (number.Work) { 
                        vWorkNumber = number; 
                    }
                    else if (number.Pager) { 
                        vPagerNumber = number; 
                    }
                    else if (number.Fax) { 
                        vFaxNumber = number; 
                    }
                    else if (number.Cellular) { 
                        vMobileNumber = number; 
                    }
                }

                // Takes the preferred e-mail and falls back to the first address when none is
                // marked preferred.
                if (vCOMM.EmailAddressCount > 0)
                {
                    vEmail = vCOMM.PreferredEmail;
                    if (vEmail == null)
                    {
                        vEmail = (EmailAddress)vCOMM.EmailAddresses[0];
                    }
                }
            }

            // Addresses hang off the contact itself, not off Communications, so they are scanned
            // even when the card has no communications. Home is checked before Work, and the last
            // match of each kind wins.
            ArrayList addresses = vContact.Addresses;
            for (int i = 0; i < addresses.Count; i++)
            {
                Address address=(Address)addresses[i];
                if (address.Home)
                {
                    vHomeAddress = address;
                }
                else if (address.Work)
                {
                    vWorkAddress = address;
                }
            }
        }

        /// <summary>
        /// 从自研联系人转换为VCard联系人
        /// </summary>
        /// <param name="ct"></param>
        public VCardWraper(Contact ct)
        {
            // Every setter here except DisplayName and Nickname creates its backing part even for
            // an empty value. A card built from a Contact therefore always carries e-mail, phone,
            // address and organization entries.
            vContact = new TunyNet.VCards.Items.Contact();
            DisplayName = ct.DisplayName;
            Nickname = ct.Nickname;
            if (!String.IsNullOrEmpty(ct.Birthday))
            {
                // Parsing follows the current culture, and any failure is swallowed, leaving the
                // birthday unset.
                try
                {
                    Birthday = DateTime.Parse(ct.Birthday);
                }
                catch
                {
                }
            }
            PersonEmail = ct.PersonEmail;
            Mobile = ct.Mobile;
            HomeTel = ct.HomeTel;
            PersonArea = ct.PersonArea;
            PersonAddress = ct.PersonAddress;
            PersonPostcode = ct.PersonPostcode;
            PersonWebAddress = ct.PersonWebAddress;

            Title = ct.Title;
            CompanyName = ct.CompanyName;
            WorkTel = ct.WorkTel;
            CompanyFax = ct.CompanyFax;
            CompanyArea = ct.CompanyArea;
            CompanyAddress = ct.CompanyAddress;
            CompanyPostcode = ct.CompanyPostcode;
            CompanyWebAddress = ct.CompanyWebAddress;
        }

        public string DisplayName
        {
            get
            {
                if (vPID != null)
                    return vPID.FormattedName;
                else
                    return String.Empty;
            }
            set
            {
                // A null or empty value clears the name on an existing identity and never creates
                // one.
                if (value != null && value.Length > 0)
                {
                    LazyCreatePID();
                    vPID.FormattedName = value;
                }
                else
                {
                    if (vPID != null)
                    {
                        vPID.FormattedName = String.Empty;
                    }
                }
            }
        }

        public string Nickname
        {
            get
            {
                // Only the first nickname is exposed.
                if (vPID != null && vPID.NicknameCount > 0)
                {
                    return vPID.GetNickname(0);
                }
                else
                {
                    return String.Empty;
                }

            }
            set
            {
                if (value != null && value.Length > 0)
                {
                    LazyCreatePID();
                    // Setting a value replaces all existing nicknames with this single one.
                    vPID.RemoveAllNicknames();
                    vPID.AddNickname(value);
                }
                else
                {
                    if (vPID != null)
                    {
                        vPID.RemoveAllNicknames();
                    }
                }
            }
        }

        public DateTime Birthday
        {
            get
            {
                if (vPID != null)
                {
                    return vPID.BirthDate;
                }
                else
                {
                    return DateTime.MinValue;
                }
            }
            set
            {
                // Unlike the string setters, this always creates the identity, even for
                // DateTime.MinValue.
                LazyCreatePID();
                vPID.BirthDate = value;
            }
        }

        public string PersonEmail
        {
            get
            {
                if (vEmail != null)
                    return vEmail.Address;
                else
                    return String.Empty;
            }
            set
            {
                LazyCreateEmail();
                vEmail.Address = value;
            }
        }

        public string Mobile
        {
            get
            {
                if (vMobileNumber != null)
                    return vMobileNumber.Number;
                else
                    return String.Empty;
            }
            set
            {
                LazyCreateMobileNumber();
                vMobileNumber.Number = value;
            }
        }

        public string HomeTel
        {
            get
            {
                if (vHomeNumber != null)
                    return vHomeNumber.Number;
                else
                    return String.Empty;
            }
            set
            {
                LazyCreateHomeNumber();
                vHomeNumber.Number = value;
            }
        }

        public string PersonArea
        {
            get
            {
                if (vHomeAddress != null)
                {
                    // Reads Country, Region and City joined with no separator, while the setter
                    // writes City only. For example, country 'A', region 'B' and city 'C' read
                    // back as 'ABC'.
                    return vHomeAddress.Country + vHomeAddress.Region + vHomeAddress.City;
                }
                else
                {
                    return String.Empty;
                }
            }
            set
            {
                LazyCreateHomeAddress();
                vHomeAddress.City = value;
            }
        }

        public string PersonAddress
        {
            get
            {
                if (vHomeAddress != null)
                {
                    return vHomeAddress.Street;
                }
                else
                {
                    return String.Empty;
                }
            }
            set
            {
                LazyCreateHomeAddress();
                vHomeAddress.Street = value;
            }
        }

        public string PersonPostcode
        {
            get
            {
                if (vHomeAddress != null)
                    return vHomeAddress.PostalCode;
                else
                    return String.Empty;
            }
            set
            {
                LazyCreateHomeAddress();
                vHomeAddress.PostalCode = value;
            }
        }

        public string PersonWebAddress
        {
            get
            {
                // Maps to the contact-level URL, unlike CompanyWebAddress, which uses the
                // organization's URL.
                return vContact.URL;
            }
            set
            {
                vContact.URL = value;
            }
        }

        public string Title
        {
            get
            {
                if (vOID != null)
                    return vOID.Title;
                else
                    return String.Empty;
            }
            set
            {
                LazyCreateOID();
                vOID.Title = value;
            }
        }

        public string CompanyName
        {
            get
            {
                if (vOrg != null)
                    return vOrg.Name;
                else
                    return String.Empty;
            }
            set
            {
                LazyCreateOrg();
                vOrg.Name = value;
            }
        }

        public string WorkTel
        {
            get
            {
                if (vWorkNumber != null)
                    return vWorkNumber.Number;
                else
                    return String.Empty;
            }
            set
            {
                LazyCreateWorkNumber();
                vWorkNumber.Number = value;
            }
        }

        public string CompanyFax
        {
            get
            {
                if (vFaxNumber != null)
                    return vFaxNumber.Number;
                else
                    return String.Empty;
            }
            set
            {
                LazyCreateFaxNumber();
                vFaxNumber.Number = value;
            }
        }

        public string CompanyArea
        {
            get
            {
                if (vWorkAddress != null)
                    return vWorkAddress.City;
                else
                    return String.Empty;
            }
            set
            {
                LazyCreateWorkAddress();
                vWorkAddress.City = value;
            }
        }

        public string CompanyAddress
        {
            get
            {
                if (vWorkAddress != null)
                {
                    // The getter joins Region and Street; the setter writes Street only.
                    return vWorkAddress.Region + vWorkAddress.Street;
                }
                else
                {
                    return String.Empty;
                }
            }
            set
            {
                LazyCreateWorkAddress();
                vWorkAddress.Street = value;
            }
        }

        public string CompanyPostcode
        {
            get
            {
                if (vWorkAddress != null)
                {
                    return vWorkAddress.PostalCode;
                }
                else
                {
                    return String.Empty;
                }
            }
            set
            {
                LazyCreateWorkAddress();
                vWorkAddress.PostalCode = value;
            }
        }

        public string CompanyWebAddress
        {
            get
            {
                if (vOrg != null)
                {
                    return vOrg.URL;
                }
                else
                {
                    return String.Empty;
                }
            }
            set
            {
                LazyCreateOrg();
                vOrg.URL = value;
            }
        }

        public string Remark
        {
            get
            {
                // A null note reads as empty, and the setter stores null as an empty string.
                return vContact.Note != null ? vContact.Note : String.Empty;
            }
            set
            {
                if (value == null)
                {
                    value = string.Empty;
                }
                vContact.Note = value;
            }
        }

        public TunyNet.VCards.Items.Contact VContact
        {
            get
            {
                return vContact;
            }
        }

        #region LazyCreate operator
        /// <summary>
        /// Each LazyCreate helper builds its part at most once and attaches it to its parent, so
        /// repeated setter calls reuse the same object.
        /// </summary>
        private void LazyCreatePID()
        {
            if (vPID == null)
            {
                vPID = new PersonalIdentity();
                vContact.PersonalIdentity = vPID;
            }
        }

        private void LazyCreateOID()
        {
            if (vOID == null)
            {
                vOID = new OrganizationalIdentity();
                vContact.OrganizationalIdentity = vOID;
            }
        }

        private void LazyCreateOrg()
        {
            if (vOrg == null)
            {
                // The organization lives under the organizational identity, so that identity is
                // created first.
                LazyCreateOID();
                vOrg = new Organization();
                vOID.Organization = vOrg;
            }
        }

        private void LazyCreateCOMM()
        {
            if (vCOMM == null)
            {
                vCOMM = new Communications();
                vContact.Communications = vCOMM;
            }
        }

        private void LazyCreateHomeNumber()
        {
            if (vHomeNumber == null)
            {
                LazyCreateCOMM();
                vHomeNumber = new PhoneNumber();
                vHomeNumber.Home = true;
                vCOMM.AddPhoneNumber(vHomeNumber);
            }
        }

        private void LazyCreateWorkNumber()
        {
            if (vWorkNumber == null)
            {
                LazyCreateCOMM();
                vWorkNumber = new PhoneNumber();
                // Home is cleared explicitly because the reading constructor tests Home before
                // Work when classifying numbers.
                vWorkNumber.Home = false;
                vWorkNumber.Work = true;
                vCOMM.AddPhoneNumber(vWorkNumber);
            }
        }

        private void LazyCreatePagerNumber()
        {
            if (vPagerNumber == null)
            {
                LazyCreateCOMM();
                vPagerNumber = new PhoneNumber();
                vPagerNumber.Pager = true;
                vCOMM.AddPhoneNumber(vPagerNumber);
            }
        }

        private void LazyCreateFaxNumber()
        {
            if (vFaxNumber == null)
            {
                LazyCreateCOMM();
                vFaxNumber = new PhoneNumber();
                vFaxNumber.Fax = true;
                vCOMM.AddPhoneNumber(vFaxNumber);
            }
        }

        private void LazyCreateMobileNumber()
        {
            if (vMobileNumber == null)
            {
                LazyCreateCOMM();
                vMobileNumber = new PhoneNumber();
                vMobileNumber.Cellular = true;
                vCOMM.AddPhoneNumber(vMobileNumber);
            }
        }

        private void LazyCreateWorkAddress()
        {
            if (vWorkAddress == null)
            {
                // Addresses attach straight to the contact, without creating Communications.
                vWorkAddress = new Address();
                vWorkAddress.Work = true;
                vContact.AddAddress(vWorkAddress);
            }
        }

        private void LazyCreateHomeAddress()
        {
            if (vHomeAddress == null)
            {
                vHomeAddress = new Address();
                vHomeAddress.Home = true;
                vContact.AddAddress(vHomeAddress);
            }
        }

        private void LazyCreateEmail()
        {
            if (vEmail == null)
            {
                LazyCreateCOMM();
                vEmail = new EmailAddress();
                vCOMM.AddEmailAddress(vEmail);
                // Marking the address preferred makes the reading constructor pick it when the
                // card is wrapped again.
                vCOMM.PreferredEmail = vEmail;
            }
        }
        #endregion
    }
}
