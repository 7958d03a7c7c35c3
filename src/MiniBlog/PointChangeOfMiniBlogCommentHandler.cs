using System.Collections.Generic;
using DalroNia.Common;

namespace DalroNia.MiniBlog
{
    /// <summary>
    /// 迷你博客评论引起的积分变化
    /// </summary>
    public delegate void PointChangeOfMiniBlogCommentHandler(MiniBlogComment comment, GlobalEventArgs e, UserPointDirection userPointDirection);
}
