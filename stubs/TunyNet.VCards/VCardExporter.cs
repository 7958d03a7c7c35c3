// Stand-in for TunyNet.VCards (the maker's vCard library, not served): writes contacts as vCard 3.0 through FolkerKinzel.VCards.
using System;
using System.Collections.Generic;
using System.IO;

using FolkerKinzel.VCards;
using FolkerKinzel.VCards.Enums;
using TunyNet.VCards.Items;

namespace TunyNet.VCards
{
    /// <summary>
    /// 把联系人写成 vCard 文件
    /// </summary>
    public class VCardExporter
    {
        public void ExportContact(Stream stream, Contact contact)
        {
            ExportContacts(stream, new Contact[] { contact });
        }

        public void ExportContacts(Stream stream, Contact[] contacts)
        {
            List<VCard> cards = new List<VCard>();
            foreach (Contact contact in contacts)
                cards.Add(ToVCard(contact));
            Vcf.Serialize(cards, stream, VCdVersion.V3_0, null, VcfOpts.Default, true);
        }

        private static VCard ToVCard(Contact contact)
        {
            VCardBuilder builder = VCardBuilder.Create();

            PersonalIdentity pid = contact.PersonalIdentity;
            if (pid != null)
            {
                if (!string.IsNullOrEmpty(pid.FormattedName))
                    builder.DisplayNames.Add(pid.FormattedName);
                for (int i = 0; i < pid.NicknameCount; i++)
                    builder.NickNames.Add(pid.GetNickname(i));
                if (pid.BirthDate > DateTime.MinValue)
                    AddBirthDay(builder, pid.BirthDate);
            }

            OrganizationalIdentity oid = contact.OrganizationalIdentity;
            if (oid != null)
            {
                if (!string.IsNullOrEmpty(oid.Title))
                    builder.Titles.Add(oid.Title);
                if (oid.Organization != null)
                {
                    if (!string.IsNullOrEmpty(oid.Organization.Name))
                        builder.Organizations.Add(oid.Organization.Name);
                    if (!string.IsNullOrEmpty(oid.Organization.URL))
                        builder.Urls.Add(oid.Organization.URL, parameters: p => p.PropertyClass = PCl.Work);
                }
            }

            Communications communications = contact.Communications;
            if (communications != null)
            {
                foreach (PhoneNumber number in communications.PhoneNumbers)
                {
                    if (string.IsNullOrEmpty(number.Number))
                        continue;
                    Tel type = number.Cellular ? Tel.Cell : number.Fax ? Tel.Fax : number.Pager ? Tel.Pager : Tel.Voice;
                    PCl? propertyClass = number.Home ? PCl.Home : number.Work ? PCl.Work : (PCl?)null;
                    builder.Phones.Add(number.Number, parameters: p => { p.PhoneType = type; p.PropertyClass = propertyClass; });
                }
                foreach (EmailAddress email in communications.EmailAddresses)
                {
                    if (string.IsNullOrEmpty(email.Address))
                        continue;
                    bool preferred = email == communications.PreferredEmail;
                    builder.EMails.Add(email.Address, parameters: p => { if (preferred) p.Preference = 1; });
                }
            }

            foreach (Address address in contact.Addresses)
            {
                if (string.IsNullOrEmpty(address.Street) && string.IsNullOrEmpty(address.City) && string.IsNullOrEmpty(address.Region)
                    && string.IsNullOrEmpty(address.PostalCode) && string.IsNullOrEmpty(address.Country))
                    continue;
                PCl? propertyClass = address.Home ? PCl.Home : address.Work ? PCl.Work : (PCl?)null;
                builder.Addresses.Add(AddressBuilder.Create().AddStreet(address.Street).AddLocality(address.City).AddRegion(address.Region)
                    .AddPostalCode(address.PostalCode).AddCountry(address.Country).Build(), parameters: p => p.PropertyClass = propertyClass);
            }

            if (!string.IsNullOrEmpty(contact.URL))
                builder.Urls.Add(contact.URL);
            if (!string.IsNullOrEmpty(contact.Note))
                builder.Notes.Add(contact.Note);

            return builder.VCard;
        }

        /// <summary>
        /// 生日：FolkerKinzel.VCards 在 .NET Framework 上用 Portable.System.DateTimeOnly 表示日期，该包未提供，
        /// 所以只在有生日时才加载（没有它时抛出 FileNotFoundException）
        /// </summary>
        private static void AddBirthDay(VCardBuilder builder, DateTime birthDate)
        {
            builder.BirthDayViews.Add(birthDate.Year, birthDate.Month, birthDate.Day);
        }
    }
}
