/*
 * Carries one user's vote on a bookmark: the vote and bookmark IDs, the voter's ID and name,
 * whether the vote backs or opposes, and when it was cast. It has no logic; each property reads
 * and writes its own field, and author starts empty rather than null.
 */
using System;
using DalroNia.Application;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.Bookmark
{
	/// <summary>
	/// 书签投票的域对象
	/// </summary>
	public class BookmarkVote 
	{	
		int voteID;
        int bookmarkID;
        int userID;
        string author = string.Empty;
        /// <summary>
        /// true is a backing vote and false an opposing one; the field starts false, so a new
        /// object counts as opposing until IsBacker is set.
        /// </summary>
        bool isBacker;
        DateTime createDate;
        
        #region 属性定义
		/// <summary>
		///投票标识
		/// </summary>
        public int VoteID
        {
            get { return voteID; }
            set { voteID = value; }
        }
		/// <summary>
		///书签ID
		/// </summary>
        public int BookmarkID
        {
            get { return bookmarkID; }
            set { bookmarkID = value; }
        }
		/// <summary>
		///投票者的用户标识
		/// </summary>
        public int UserID
        {
            get { return userID; }
            set { userID = value; }
        }
        /// <summary>
        /// 投票用户名
        /// </summary>
        public string Author
        {
            get { return author; }
            set { author = value; }
        }
		/// <summary>
		///是否是支持票，即true表示用户投出支持票，false表示用户投出反对票
		/// </summary>
		public bool IsBacker
		{
			get{return isBacker;}
			set{isBacker=value;	}
		}
		/// <summary>
		///投票时间
		/// </summary>
		public DateTime CreateDate
		{
			get{return createDate;}
			set{createDate=value;}
		}
        #endregion
		
	}
}
