using DalroNia.Application;
using DalroNia.Configuration;
using DalroNia.Common;
using DalroNia.Club;
using DalroNia.ApplicationSupport;

namespace DalroNia.Club
{
    /// <summary>
    /// Responsible for retrieving and updating the posts and status of a discussion support feature
    /// </summary>
    public class ClubGuestbookManager : GuestbookManager
    {

        /// <summary>
        /// Runs once before the type is first used, so Instance() never needs a lock or a null
        /// check.
        /// </summary>
        static ClubGuestbookManager()
        {
            defaultInstance = new ClubGuestbookManager();
        }

        #region Singleton

        /// <summary>
        /// This initialiser runs before the static constructor body, so it cannot overwrite the
        /// instance created there.
        /// </summary>
        private static ClubGuestbookManager defaultInstance = null;

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <returns></returns>
        public static ClubGuestbookManager Instance()
        {
            return defaultInstance;
        }

        /// <summary>
        /// application id that the support object is created upon
        /// </summary>
        /// <value></value>
        public override int ApplicationID
        {
            get
            {
                return ApplicationIDs.Instance().Club();
            }
        }

        public override GuestbookDataProvider DataProvider
        {
            // Resolved on every access, so this always uses the provider instance currently held
            // by ClubGuestbookDataProvider.
            get { return ClubGuestbookDataProvider.Instance(); }
        }
        #endregion

        /// <summary>
        /// Create a Guestbook for a club
        /// </summary>
        /// <param name="guestbook"></param>
        public virtual void CreateGuestBook(DalroNia.Application.Guestbook guestbook)
        {
            // This always passes Create; this method never updates an existing guestbook.
            DataProvider.CreateUpdateGuestbook(guestbook, DataProviderAction.Create);
        }
    }
}
