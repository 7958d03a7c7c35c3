/*
 * A serializable record of one follow: who follows, which item and of what type, when it was
 * created, and the user categories it belongs to.
 */
using System;
using System.Xml.Serialization;
using DalroNia.Common;
using System.Collections.Generic;

namespace DalroNia.MicroBlog
{
    [Serializable]
    public class MicroBlogFollow
    {
        /// <summary>
        /// Both deletion flags are excluded from XML serialization. MicroBlogFollows sets
        /// IsDeletedInDataBase after deleting, and GetFollow then treats the follow as missing.
        /// </summary>
        [XmlIgnore]
        public bool IsDeletedInDataBase { get; set; }
        [XmlIgnore]
        public bool IsDeletedInCache { get; set; }

        
        /// <summary>
        /// 关注的主键ID
        /// </summary>
        public int FollowID { get; set; }
        /// <summary>
        /// 关注用户的ID
        /// </summary>
        public int UserID { get; set; }
        /// <summary>
        /// 关注用户的用户名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 被关注对象的Id
        /// </summary>
        public int ItemID { get; set; }
        /// <summary>
        /// 被关注对象的类型
        /// </summary>
        public MicroBlogFollowType ItemType { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Group membership that UpdateFollowToGroup reads when moving the follow between cached
        /// category pages.
        /// </summary>
        public List<UserCategory> Categories { get; set; }
    }
}
