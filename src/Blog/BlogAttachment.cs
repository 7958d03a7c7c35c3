/*
 * Adds an administrator-created flag to the base attachment; both constructors pass their
 * arguments unchanged to the base class.
 */
using System;
using DalroNia.Common;
using System.Web;

namespace DalroNia.Blog {
	[Serializable]
	public class BlogAttachment : DalroNia.Application.Attachment {
		/// <summary>
		/// Stays false unless the property setter is called.
		/// </summary>
		private bool isCreatedByAdministrator = false;
		public BlogAttachment(string storageProviderName, string fileName)
			: base(storageProviderName, fileName) {
		}
		public BlogAttachment(HttpPostedFileBase postedFile)
			: base(postedFile) {
		}
		public bool IsCreatedByAdministrator {
			get { return isCreatedByAdministrator; }
			set { isCreatedByAdministrator = value; }
		}
	}
}
