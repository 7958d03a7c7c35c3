using System;

namespace DalroNia.Club
{
    /// <summary>
    /// 推荐到群组的内容设置精华或置顶时的事件参数
    /// </summary>
    public class ClubApplicationCommendSpecialEventArgs : EventArgs
    {
        /// <summary>
        /// 内容所属应用
        /// </summary>
        public int ApplicationID { get; set; }

        /// <summary>
        /// 是否处理精华
        /// </summary>
        public bool IsDealEssential { get; set; }

        /// <summary>
        /// 是否处理置顶
        /// </summary>
        public bool IsDealSticky { get; set; }
    }
}
