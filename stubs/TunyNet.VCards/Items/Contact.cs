// Stand-in for TunyNet.VCards (the maker's vCard library, not served): the members VCardWraper and VCardHelper call.
// Reading and writing vCard files is handed on to FolkerKinzel.VCards (see VCardImporter, VCardExporter).
using System.Collections;

namespace TunyNet.VCards.Items
{
    /// <summary>
    /// 联系人：个人标识、组织标识、通信方式、地址、网址和备注
    /// </summary>
    public class Contact
    {
        private readonly ArrayList addresses = new ArrayList();

        public PersonalIdentity PersonalIdentity { get; set; }

        public OrganizationalIdentity OrganizationalIdentity { get; set; }

        public Communications Communications { get; set; }

        public string URL { get; set; }

        public string Note { get; set; }

        public ArrayList Addresses
        {
            get { return addresses; }
        }

        public bool HasPersonalIdentity()
        {
            return PersonalIdentity != null;
        }

        public bool HasOrganizationalIdentity()
        {
            return OrganizationalIdentity != null;
        }

        public bool HasCommunications()
        {
            return Communications != null;
        }

        public void AddAddress(Address address)
        {
            addresses.Add(address);
        }
    }
}
