using DalroNia.Common;

namespace DalroNia.File
{
    /// <summary>
    /// 文件事件的委托
    /// </summary>
    public delegate void FileThreadEventHandler(FileThread fileThread, GlobalEventArgs e);
}
