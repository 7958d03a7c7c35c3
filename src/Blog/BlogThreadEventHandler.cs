using DalroNia.Common;

namespace DalroNia.Blog
{
    /// <summary>
    /// 日志事件
    /// </summary>
    public delegate void BlogThreadEventHandler(BlogThread blogThread, GlobalEventArgs e);
}
