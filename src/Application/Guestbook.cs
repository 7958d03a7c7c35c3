/*
 * Holds a guestbook's settings and counters. Most values live in private fields with plain getters
 * and setters. The moderation type is instead kept as a string in the inherited extended
 * attributes and converted to and from the enum on each access. A new instance starts inactive,
 * allows anonymous posting, has a post count of 0 and has DateTime.MinValue as its most recent
 * post date.
 */
using System;
using System.Text;
using DalroNia.Common;

namespace DalroNia.Application
{
	public class Guestbook: ExtendedAttributes
	{
		#region Properties

		private int guestbook;
		
		public int GuestbookID
		{
			get { return guestbook; }
			set { guestbook = value; }
		}	

		private bool isActive = false;

		public bool IsActive
		{
			get { return isActive; }
			set { isActive = value; }
		}

        private bool enableAnonymousPosting = true;

		public bool EnableAnonymousPosting
		{
			get { return enableAnonymousPosting; }
			set { enableAnonymousPosting = value; }
		}

		private DateTime mostRecentPostDate = DateTime.MinValue;

		public System.DateTime MostRecentPostDate
		{
			get { return mostRecentPostDate; }
			set { mostRecentPostDate = value; }
		}
		
		private int postCount = 0;
		
		public int PostCount
		{
			get { return postCount; }
			set { postCount = value; }
		}

		 /// <summary>
		 /// The setter stores the enum name, so a round trip works; when nothing is stored, "None"
		 /// is parsed, and a stored string that is not an exact, case-sensitive enum name makes
		 /// Enum.Parse throw ArgumentException.
		 /// </summary>
		 public GuestBookPostModerationTypes ModerationType
        {
            get
			{
				return (GuestBookPostModerationTypes) Enum.Parse(typeof(GuestBookPostModerationTypes), base.GetString("ModerationType", "None"), false);
			}
            set
			{
				base.SetExtendedAttribute("ModerationType", value.ToString());
			}
        }

		#endregion
		
	}
}
