/*
 * Records one purchase of a thread, with the buyer's ID and name, the price paid and the creation
 * time, as a serializable data object.
 */
using System;

namespace DalroNia.Forum
{
    /// <summary>
    /// 主题交易记录（购买主题）
    /// </summary>
    [Serializable]
    public class ForumThreadExchange
    {
        public int ThreadID { get; set; }

        public int UserID { get; set; }

        public string UserName { get; set; }

        public int Price { get; set; }

        public DateTime DateCreated { get; set; }
    }
}
