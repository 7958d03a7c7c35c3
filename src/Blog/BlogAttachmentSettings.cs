/*
 * Maps the attachmentSettings XML root to the base attachment settings plus a maxFileCountATime
 * attribute.
 */
using System.Xml.Serialization;
using DalroNia.Common;

namespace DalroNia.Blog
{
	[XmlRoot("attachmentSettings")]
	public class BlogAttachmentSettings : DalroNia.Common.AttachmentSettings
	{
		/// <summary>
		/// Stays 5 when the XML omits the attribute.
		/// </summary>
		private int maxFileCountATime = 5;

		[XmlAttribute("maxFileCountATime")]
		public int MaxFileCountATime
		{
			get { return maxFileCountATime; }
			set { maxFileCountATime = value; }
		}

	}
}
