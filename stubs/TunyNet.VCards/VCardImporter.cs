// Stand-in for TunyNet.VCards (the maker's vCard library, not served): reads vCard files through FolkerKinzel.VCards.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using FolkerKinzel.VCards;
using FolkerKinzel.VCards.Enums;
using FolkerKinzel.VCards.Models.Properties;
using TunyNet.VCards.Items;

namespace TunyNet.VCards
{
    /// <summary>
    /// 从 vCard 文件读出联系人
    /// </summary>
    public class VCardImporter
    {
        public Contact ImportContact(Stream stream)
        {
            Contact[] contacts = ImportContacts(stream);
            return contacts.Length > 0 ? contacts[0] : null;
        }

        public Contact[] ImportContacts(Stream stream)
        {
            List<Contact> contacts = new List<Contact>();
            foreach (VCard card in Vcf.Deserialize(stream, Encoding.UTF8, true))
                contacts.Add(ToContact(card));
            return contacts.ToArray();
        }

        private static string First(IEnumerable<TextProperty> properties)
        {
            TextProperty property = properties == null ? null : properties.FirstOrDefault(p => p != null && !string.IsNullOrEmpty(p.Value));
            return property == null ? null : property.Value;
        }

        private static Contact ToContact(VCard card)
        {
            Contact contact = new Contact();

            PersonalIdentity pid = new PersonalIdentity();
            pid.FormattedName = First(card.DisplayNames);
            if (card.NickNames != null)
                foreach (StringCollectionProperty nicknames in card.NickNames.Where(p => p != null))
                    foreach (string nickname in nicknames.Value)
                        pid.AddNickname(nickname);
            contact.PersonalIdentity = pid;

            string title = First(card.Titles);
            OrgProperty org = card.Organizations == null ? null : card.Organizations.FirstOrDefault(p => p != null);
            if (title != null || org != null)
            {
                OrganizationalIdentity oid = new OrganizationalIdentity();
                oid.Title = title;
                if (org != null)
                    oid.Organization = new Organization { Name = org.Value.Name };
                contact.OrganizationalIdentity = oid;
            }

            Communications communications = new Communications();
            if (card.Phones != null)
            {
                foreach (TextProperty phone in card.Phones.Where(p => p != null))
                {
                    Tel type = phone.Parameters.PhoneType ?? Tel.Voice;
                    PCl propertyClass = phone.Parameters.PropertyClass ?? 0;
                    communications.AddPhoneNumber(new PhoneNumber
                    {
                        Number = phone.Value,
                        Cellular = (type & Tel.Cell) == Tel.Cell,
                        Fax = (type & Tel.Fax) == Tel.Fax,
                        Pager = (type & Tel.Pager) == Tel.Pager,
                        Home = (propertyClass & PCl.Home) == PCl.Home,
                        Work = (propertyClass & PCl.Work) == PCl.Work
                    });
                }
            }
            if (card.EMails != null)
            {
                foreach (TextProperty email in card.EMails.Where(p => p != null).OrderBy(p => p.Parameters.Preference))
                {
                    EmailAddress address = new EmailAddress { Address = email.Value };
                    communications.AddEmailAddress(address);
                    if (communications.PreferredEmail == null)
                        communications.PreferredEmail = address;
                }
            }
            contact.Communications = communications;

            if (card.Addresses != null)
            {
                foreach (AddressProperty address in card.Addresses.Where(p => p != null))
                {
                    PCl propertyClass = address.Parameters.PropertyClass ?? 0;
                    contact.AddAddress(new Address
                    {
                        Home = (propertyClass & PCl.Home) == PCl.Home,
                        Work = (propertyClass & PCl.Work) == PCl.Work,
                        Street = string.Join(" ", address.Value.Street),
                        City = string.Join(" ", address.Value.Locality),
                        Region = string.Join(" ", address.Value.Region),
                        PostalCode = string.Join(" ", address.Value.PostalCode),
                        Country = string.Join(" ", address.Value.Country)
                    });
                }
            }

            contact.URL = First(card.Urls);
            contact.Note = First(card.Notes);
            return contact;
        }
    }
}
