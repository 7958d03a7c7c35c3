using System.Collections.Generic;
using DalroNia.Common;

namespace DalroNia.MiniBlog
{
    /// <summary>
    /// 迷你博客评论事件
    /// </summary>
    public delegate void MiniBlogCommentEventHandler(MiniBlogComment comment, GlobalEventArgs e);
}
