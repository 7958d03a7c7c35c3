/*
 * Binds the shared guestbook logic to user guestbooks by supplying the user guestbook data
 * provider and the user application ID, which prefixes its cache keys and tags its events. The
 * constructor is private, and Instance creates the object on its first call.
 */
namespace DalroNia.Application {
    /// <summary>
    /// 用户留言板管理器
    /// </summary>
    public class UserGuestbookManager:GuestbookManager {
        /// <summary>
        /// Singleton实现
        /// </summary>
        /// <returns>A <see cref="UserGuestbookManager"/></returns>
        public static UserGuestbookManager Instance() {
            if(_instance==null)
                _instance=new UserGuestbookManager();

            return _instance;
        }
        private static UserGuestbookManager _instance=null;

        private UserGuestbookManager() {}

        public override GuestbookDataProvider DataProvider {
            get { return UserGuestbookDataProvider.Instance(); }
        }

        public override int ApplicationID {
            get { return Configuration.ApplicationIDs.Instance().User(); }
        }
    }
}
