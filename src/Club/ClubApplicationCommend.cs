/*
 * Carries one commend record that places an application item into a club, together with the
 * commender, the author, the date, the subject and status flags. It is a plain property bag on top
 * of ExtendedAttributes. ClubApplicationCommendManager hands it to its data provider for insert,
 * update or delete, and derives its cache keys from CommendID and ClubID.
 */
using System;
using DalroNia.Common;
using DalroNia.Club;

namespace DalroNia.Club
{
    /// <summary>
    /// Auditing Results for an space object in a club and how it will be later indicated
    /// </summary>
    public class ClubApplicationCommend : ExtendedAttributes
    {
        /// <summary>
        /// ClubApplicationCommendManager keys the single-commend cache entry on this value, so
        /// prefix X and ID 5 give the key X_ClubCommends:5.
        /// </summary>
        private int commendID;

        public int CommendID
        {
            get { return commendID; }
            set { commendID = value; }
        }

        /// <summary>
        /// After any change, the manager evicts every cached list whose key starts with the prefix
        /// plus "::ClubID:" and this value, and also the lists for ClubID 0.
        /// </summary>
        private int clubID;

        public int ClubID
        {
            get { return clubID; }
            set { clubID = value; }
        }
 
        private int threadID; //public threadID of ExperimentID or NewsID etc..

        public int ThreadID
        {
            get { return threadID; }
            set { threadID = value; }
        }

        private string commender;

        public string Commender
        {
            get { return commender; }
            set { commender = value; }
        }

        private int commenderUserID;

        public int CommenderUserID
        {
            get { return commenderUserID; }
            set { commenderUserID = value; }
        }

        private string author;

        public string Author
        {
            get { return author; }
            set { author = value; }
        }

        private int authorUserID;

        public int AuthorUserID
        {
            get { return authorUserID; }
            set { authorUserID = value; }
        }
        private DateTime commendedDate;

        public DateTime CommendedDate
        {
            get { return commendedDate; }
            set { commendedDate = value; }
        }
        private string subject;

        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        private ClubApplicationCommendStatuses clubApplicationCommendStatus;

        public ClubApplicationCommendStatuses ClubApplicationCommendStatus
        {
            get { return clubApplicationCommendStatus; }
            set { clubApplicationCommendStatus = value; }
        }

        /// <summary>
        /// New commends start as Approved, not pending, unless the caller sets another status.
        /// </summary>
        private AuditingStatuses auditingStatus = AuditingStatuses.Approved;

        public AuditingStatuses AuditingStatus
        {
            get { return auditingStatus; }
            set { auditingStatus = value; }
        }

        private bool specialOrder = false;

        public bool SpecialOrder
        {
            get { return specialOrder; }
            set { specialOrder = value; }
        }

        private bool isEssential = false;

        public bool IsEssential
        {
            get { return isEssential; }
            set { isEssential = value; }
        }
    }
}
