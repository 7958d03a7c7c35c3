using System;

using DalroNia.Club;
using DalroNia.Common;

namespace DalroNia.Gallery
{
    /// <summary>
    /// PhotoEvents static class provides the entry points for the photo, photo comment and
    /// photo section events; each call is passed on to PhotoEventManager.
    /// </summary>
    [System.CLSCompliant(false)]
    public class PhotoEvents
    {

        #region Private Constructor
        //----------------------------------
        // Private Constructor, only called by Static method.
        // Never creates the Instance of this class.
        //---------------------------------

        /// <summary>
        /// Constructor
        /// </summary>
        private PhotoEvents() { }

        #endregion

        #region Thread Process

        /// <summary>
        /// Called before a photo thread changed
        /// </summary>
        /// <param name="photo"></param>
        /// <param name="state"></param>
        public static void BeforePhotoThreadChange(Photo photo, ObjectState state)
        {
            // Every method in this class passes its arguments unchanged to the PhotoEventManager
            // singleton. The private constructor keeps callers on these static methods.
            PhotoEventManager.Instance().ExecuteBeforePhotoThreadChangeEvents(photo, state);
        }

        /// <summary>
        /// Called after a photo thread changed
        /// </summary>
        /// <param name="photo"></param>
        /// <param name="state"></param>
        public static void AfterPhotoThreadChange(Photo photo, ObjectState state)
        {
            // Call this only after the photo change has been made. The Before variant is for the
            // same change before it happens.
            PhotoEventManager.Instance().ExecuteAfterPhotoThreadChangeEvents(photo, state);
        }

        /// <summary>
        /// Called after a photo thread sets essential
        /// </summary>
        /// <param name="photo"></param>
        /// <param name="state"></param>
        public static void AfterPhotoThreadSetEssential(Photo photo, ObjectState state)
        {
            // Runs the handlers registered for a photo thread being marked essential.
            PhotoEventManager.Instance().ExecuteAfterPhotoThreadSetEssentialEvents(photo, state);
        }

        /// <summary>
        /// Called after a photo thread sets sticky
        /// </summary>
        /// <param name="photo"></param>
        /// <param name="state"></param>
        public static void AfterPhotoThreadSetSticky(Photo photo, ObjectState state)
        {
            // Runs the handlers registered for a photo thread being made sticky.
            PhotoEventManager.Instance().ExecuteAfterPhotoThreadSetStickyEvents(photo, state);
        }
        #endregion

        #region Gallery Process

        /// <summary>
        /// Called before a photo comment changed
        /// </summary>
        /// <param name="photoComment"></param>
        /// <param name="state"></param>
        public static void BeforePhotoPostChange(PhotoComment photoComment, ObjectState state)
        {
            // Despite the "Post" in the name, this takes a PhotoComment and raises the
            // comment-change events.
            PhotoEventManager.Instance().ExecuteBeforePhotoCommentChangeEvents(photoComment, state);
        }

        /// <summary>
        /// Called after a photo comment changed
        /// </summary>
        /// <param name="photoComment"></param>
        /// <param name="state"></param>
        public static void AfterPhotoPostChange(PhotoComment photoComment, ObjectState state)
        {
            // Takes a PhotoComment, like BeforePhotoPostChange, and runs the handlers once the
            // comment change is done.
            PhotoEventManager.Instance().ExecuteAfterPhotoCommentChangeEvents(photoComment, state);
        }

        #endregion

        #region Gallery Process

        /// <summary>
        /// Called before a photo section changed
        /// </summary>
        /// <param name="photoSection"></param>
        /// <param name="state"></param>
        public static void BeforePhotoSectionChange(PhotoSection photoSection, ObjectState state)
        {
            // Section events take a PhotoSection and have their own handler lists, apart from
            // thread and comment events.
            PhotoEventManager.Instance().ExecuteBeforePhotoSectionChangeEvents(photoSection, state);
        }

        /// <summary>
        /// Called after a photo section changed
        /// </summary>
        /// <param name="photoSection"></param>
        /// <param name="state"></param>
        public static void AfterPhotoSectionChange(PhotoSection photoSection, ObjectState state)
        {
            PhotoEventManager.Instance().ExecuteAfterPhotoSectionChangeEvents(photoSection, state);
        }

        #endregion
    }
}
