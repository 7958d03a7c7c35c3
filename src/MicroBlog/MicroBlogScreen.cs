/*
 * Defines a serializable PRIBENIXEntity holding a user's screen record: keyword, filter flag, a
 * start and end date window with a deadline flag, a pause flag, creation date and auditing status.
 */
using System;

using DalroNia;
using DalroNia.Common;
using DalroNia.Caching;



namespace DalroNia.MicroBlog
{
    [Serializable]
    public class MicroBlogScreen
        : PRIBENIXEntity
    {
        private int _screenID = 0;
        public int ScreenID
        {
            get { return _screenID; }
            set { _screenID = value; }
        }

        private string _screenName = null;
        public string ScreenName
        {
            get { return _screenName; }
            set { _screenName = value; }
        }

        private int _userID = 0;
        public int UserID
        {
            get { return _userID; }
            set { _userID = value; }
        }

        private string _keyword;
        public string Keyword
        {
            get { return _keyword; }
            set { _keyword = value; }
        }

        /// <summary>
        /// Filtering is on by default.
        /// </summary>
        private bool isFilter = true;
        public bool IsFilter
        {
            get { return isFilter; }
            set { isFilter = value; }
        }

        /// <summary>
        /// The date window is enabled by default.
        /// </summary>
        private bool isDeadline = true;
        public bool IsDeadline
        {
            get { return isDeadline; }
            set { isDeadline = value; }
        }

        /// <summary>
        /// Both defaults are taken when the object is constructed, so a new instance spans from its
        /// creation time to one day later.
        /// </summary>
        private DateTime startDate = DateTime.Now;
        public DateTime StartDate
        {
            get { return startDate; }
            set { startDate = value; }
        }

        private DateTime endDate = DateTime.Now.AddDays(1);
        public DateTime EndDate
        {
            get { return endDate; }
            set { endDate = value; }
        }

        /// <summary>
        /// New screens start unpaused.
        /// </summary>
        private bool isPause = false;
        public bool IsPause
        {
            get { return isPause; }
            set { isPause = value; }
        }

        private DateTime _dateCreated;
        public DateTime DateCreated
        {
            get { return _dateCreated; }
            set { _dateCreated = value; }
        }

        /// <summary>
        /// Defaults to Approved rather than pending, so a new instance is approved unless set
        /// otherwise.
        /// </summary>
        private AuditingStatuses auditingStatus = AuditingStatuses.Approved;
        public AuditingStatuses AuditingStatus
        {
            get { return auditingStatus; }
            set { auditingStatus = value; }
        }




    }
}
