// Stand-in for TunyNet.VCards (not served): see Contact.cs.
namespace TunyNet.VCards.Items
{
    /// <summary>
    /// 单位
    /// </summary>
    public class Organization
    {
        public string Name { get; set; }

        public string URL { get; set; }
    }
}
