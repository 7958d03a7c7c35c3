using DalroNia.Common;

namespace DalroNia.Club
{
    /// <summary>
    /// Display settings for one application in one club. ClubApplicationSettingss caches them per
    /// club, keyed by ApplicationID, and returns a new default instance when no entry exists.
    /// </summary>
    public class ClubApplicationSettings
    {
        private int clubID = 0;

        public int ClubID
        {
            get { return clubID; }
            set { clubID = value; }
        }

        private int applicationID = 0;

        public int ApplicationID
        {
            get { return applicationID; }
            set { applicationID = value; }
        }

        /// <summary>
        /// The new application added to the club can be displayed in ClubDoman or is hidden.
        /// </summary>
        private bool displayInClubDomain = true;

        public bool DisplayInClubDomain
        {
            get { return displayInClubDomain; }
            set { displayInClubDomain = value; }
        }

        /// <summary>
        /// The name for the displayed item in club domian
        /// </summary>
        private string displayNameInClubDomain = string.Empty;

        public string DisplayNameInClubDomain
        {
            get { return displayNameInClubDomain; }
            set { displayNameInClubDomain = value; }
        }

        /// <summary>
        /// total count for a application in the specified club
        /// </summary>
        private int itemCount = 0;

        public int ItemCount
        {
            get { return itemCount; }
            set { itemCount = value; }
        }
    }
}
