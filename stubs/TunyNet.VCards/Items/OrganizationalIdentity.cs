// Stand-in for TunyNet.VCards (not served): see Contact.cs.
namespace TunyNet.VCards.Items
{
    /// <summary>
    /// 组织标识：单位及职务
    /// </summary>
    public class OrganizationalIdentity
    {
        public Organization Organization { get; set; }

        public string Title { get; set; }

        public bool HasOrganization()
        {
            return Organization != null;
        }
    }
}
