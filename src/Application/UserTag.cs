/*
 * Holds one tag's ID, owner, name, creation date and three counters, and sorts by ItemCount with
 * larger counts first.
 */
using System;

namespace DalroNia.Application
{
    public class UserTag : IComparable
    {
        private int tagID;
        private int userID;
        private string tagName;
        private int itemCount;
        private DateTime dateCreated;
        private int userCount;
        private int itemCountOfSite;

        public UserTag()
        { }

        /// <summary>
        /// Copies all seven fields from another tag, so the copy can be changed without touching
        /// the source; the name string is shared, which is harmless because strings are immutable.
        /// </summary>
        internal UserTag(UserTag otherUserTag)
        {
            tagID = otherUserTag.tagID;
            userID = otherUserTag.userID;
            tagName = otherUserTag.tagName;
            itemCount = otherUserTag.itemCount;
            dateCreated = otherUserTag.dateCreated;
            userCount = otherUserTag.userCount;
            itemCountOfSite = otherUserTag.itemCountOfSite;
        }

        /// <summary>
        /// tagID
        /// </summary>
        public int TagID
        {
            get { return tagID; }
            set { tagID = value; }
        }

        /// <summary>
        /// userID
        /// </summary>
        public int UserID
        {
            get { return userID; }
            set { userID = value; }
        }

        /// <summary>
        /// tagName
        /// </summary>
        public string TagName
        {
            get { return tagName; }
            set { tagName = value; }
        }

        /// <summary>
        /// itemCount
        /// </summary>
        public int ItemCount
        {
            get { return itemCount; }
            set { itemCount = value; }
        }

        /// <summary>
        /// dateCreated
        /// </summary>
        public DateTime DateCreated
        {
            get { return dateCreated; }
            set { dateCreated = value; }
        }

        public int UserCount
        {
            get { return userCount; }
            set { userCount = value; }
        }

        public int ItemCountOfSite
        {
            get { return itemCountOfSite; }
            set { itemCountOfSite = value; }
        }

        #region IComparable 成员

        /// <summary>
        /// 取得与指定比较该实例个体的比较值（按ItemCount降序）</summary>
        /// <param name="value">与该实例个体比较的值</param>
        public int CompareTo(object value)
        {
            // A null argument returns 1, placing this tag after null. An argument that is not a
            // UserTag throws InvalidCastException from the cast below.
            if (value == null) return 1;
            // The operands are swapped to reverse the natural order. For example, with this
            // ItemCount 5 and the other 9, 9.CompareTo(5) is 1, so this tag sorts after the one
            // with more items.
            return ((UserTag)value).ItemCount.CompareTo(ItemCount);
        }

        #endregion
    }
}
