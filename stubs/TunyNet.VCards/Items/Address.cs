// Stand-in for TunyNet.VCards (not served): see Contact.cs.
namespace TunyNet.VCards.Items
{
    /// <summary>
    /// 地址（住宅或单位）
    /// </summary>
    public class Address
    {
        public bool Home { get; set; }

        public bool Work { get; set; }

        public string Country { get; set; }

        public string Region { get; set; }

        public string City { get; set; }

        public string Street { get; set; }

        public string PostalCode { get; set; }
    }
}
