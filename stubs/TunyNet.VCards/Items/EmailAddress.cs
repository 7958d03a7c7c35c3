// Stand-in for TunyNet.VCards (not served): see Contact.cs.
namespace TunyNet.VCards.Items
{
    /// <summary>
    /// 电子邮件地址
    /// </summary>
    public class EmailAddress
    {
        public string Address { get; set; }
    }
}
