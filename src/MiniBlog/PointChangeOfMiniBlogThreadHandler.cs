using System.Collections.Generic;
using DalroNia.Common;

namespace DalroNia.MiniBlog
{
    /// <summary>
    /// 迷你博客引起的积分变化
    /// </summary>
    public delegate void PointChangeOfMiniBlogThreadHandler(MiniBlogThread thread, GlobalEventArgs e, UserPointDirection userPointDirection);
}
