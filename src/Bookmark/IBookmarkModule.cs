using System.Xml;

namespace DalroNia.Bookmark
{
    /// <summary>
    /// 书签扩展模块接口，在 DalroNia/BookmarkEventExtensionModules 中注册
    /// </summary>
    public interface IBookmarkModule
    {
        /// <summary>
        /// 初始化模块，订阅 BookmarkEventManager 的事件
        /// </summary>
        void Init(BookmarkEventManager bookmarkEventManager, XmlNode node);
    }
}
