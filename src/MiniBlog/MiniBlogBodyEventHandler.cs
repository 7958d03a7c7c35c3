using System.Collections.Generic;
using DalroNia.Common;

namespace DalroNia.MiniBlog
{
    /// <summary>
    /// 迷你博客内容事件（返回内容中提到的用户ID）
    /// </summary>
    public delegate List<int> MiniBlogBodyEventHandler(MiniBlogThread thread, GlobalEventArgs e);
}
