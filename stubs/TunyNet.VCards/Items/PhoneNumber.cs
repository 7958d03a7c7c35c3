// Stand-in for TunyNet.VCards (not served): see Contact.cs.
namespace TunyNet.VCards.Items
{
    /// <summary>
    /// 电话号码及其类型
    /// </summary>
    public class PhoneNumber
    {
        public string Number { get; set; }

        public bool Home { get; set; }

        public bool Work { get; set; }

        public bool Pager { get; set; }

        public bool Fax { get; set; }

        public bool Cellular { get; set; }
    }
}
