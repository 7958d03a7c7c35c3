using System;
using DalroNia.Utils;

namespace DalroNia.MiniBlog
{
	/// <summary>
	/// Overall summary data for a MiniBlog
	/// </summary>
	public class MiniBlogSection
	{

        #region Properties

        private int ownerUserID;
        /// <summary>
        /// Gets or sets the ownerUserID
        /// </summary>
        public int OwnerUserID { get { return ownerUserID; } set { ownerUserID = value; } }

        /// <summary>
        /// New sections start inactive until IsActive is set.
        /// </summary>
        private bool isActive = false;
        /// <summary>
        /// Gets or sets the isActive
        /// </summary> 
        public bool IsActive { get { return isActive; } set { isActive = value; } }

        /// <summary>
        /// A new section holds DateTime.MinValue here, not null, so an unset date is detected by
        /// comparing against that value.
        /// </summary>
        private DateTime mostRecentThreadDate = DateTime.MinValue;
        /// <summary>
        /// Gets or sets the mostRecentThreadDate
        /// </summary>
        public DateTime MostRecentThreadDate { get { return mostRecentThreadDate; } set { mostRecentThreadDate = value; } }

        /// <summary>
        /// Starts empty rather than null, so reads need no null check unless null is assigned
        /// later.
        /// </summary>
        private string mostRecentThreadBody = string.Empty;
        /// <summary>
        /// Gets or sets the mostRecentThreadBody
        /// </summary> 
        public string MostRecentThreadBody { get { return mostRecentThreadBody; } set { mostRecentThreadBody = value; } }

        /// <summary>
        /// Zero until a thread ID is assigned.
        /// </summary>
        private int mostRecentThreadID = 0;
        /// <summary>
        /// Gets or sets the mostRecentThreadID
        /// </summary>
        public int MostRecentThreadID { get { return mostRecentThreadID; } set { mostRecentThreadID = value; } }

        /// <summary>
        /// Both counts start at zero and are plain settable values, with no range check.
        /// </summary>
        private int threadCount = 0;
        /// <summary>
        /// Gets or sets the threadCount
        /// </summary> 
        public int ThreadCount { get { return threadCount; } set { threadCount = value; } }

        private int commentCount = 0;
        /// <summary>
        /// Gets or sets the commentCount
        /// </summary>
        public int CommentCount { get { return commentCount; } set { commentCount = value; } }

        #endregion

    }
}
