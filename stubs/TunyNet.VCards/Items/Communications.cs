// Stand-in for TunyNet.VCards (not served): see Contact.cs.
using System.Collections;

namespace TunyNet.VCards.Items
{
    /// <summary>
    /// 通信方式：电话和电子邮件
    /// </summary>
    public class Communications
    {
        private readonly ArrayList phoneNumbers = new ArrayList();
        private readonly ArrayList emailAddresses = new ArrayList();

        public ArrayList PhoneNumbers
        {
            get { return phoneNumbers; }
        }

        public ArrayList EmailAddresses
        {
            get { return emailAddresses; }
        }

        public int EmailAddressCount
        {
            get { return emailAddresses.Count; }
        }

        public EmailAddress PreferredEmail { get; set; }

        public void AddPhoneNumber(PhoneNumber phoneNumber)
        {
            phoneNumbers.Add(phoneNumber);
        }

        public void AddEmailAddress(EmailAddress emailAddress)
        {
            emailAddresses.Add(emailAddress);
        }
    }
}
