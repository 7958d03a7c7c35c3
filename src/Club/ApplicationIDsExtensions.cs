using DalroNia.Configuration;

namespace DalroNia.Club
{
    /// <summary>
    /// extensions of <see cref="ApplicationIDs"/> for Club
    /// </summary>
    public static class ApplicationIDsExtensions
    {
        /// <summary>
        /// 群组的应用ID
        /// </summary>
        public static int Club(this ApplicationIDs applicationIDs)
        {
            // The receiver is ignored; every call returns the same fixed ID. ClubEventManager uses
            // it as the application ID in club change events.
            return 101;
        }
    }
}
