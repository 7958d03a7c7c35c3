using System.Collections.Generic;
using DalroNia.Common;

namespace DalroNia.MiniBlog
{
    /// <summary>
    /// 迷你博客事件
    /// </summary>
    public delegate void MiniBlogThreadEventHandler(MiniBlogThread thread, GlobalEventArgs e);
}
