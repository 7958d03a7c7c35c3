/*
 * Normalizes a bookmark comment's text just before it is saved. On create or update it runs the
 * comment through Formatter.FormatPlainTextComment, then converts emoticons if the site
 * configuration enables them. Deletes and other states are left untouched.
 */
using DalroNia.Common;
using DalroNia.Utils;
using System.Xml;

namespace DalroNia.Bookmark.Modules
{
    public class BookmarkCommentFormatting : IBookmarkModule
    {
        public void Init(BookmarkEventManager em, XmlNode node)
        {
            em.BeforBookmarkCommentChange += new BookmarkCommentEventHandler(em_BeforBookmarkCommentChange);
		}

        #region IBookmarkModule成员

        private void em_BeforBookmarkCommentChange(BookmarkComment bookmarkComment, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Create || e.State == ObjectState.Update)
            {
                bookmarkComment.Comment = Formatter.FormatPlainTextComment(bookmarkComment.Comment);
                // Emoticons are converted after plain-text formatting, so they are applied to the
                // already formatted text.
                if (Configuration.PRIBENIXConfig.Instance().EnableEmoticon)
                    bookmarkComment.Comment = Smilies.EmoticonTransforms(bookmarkComment.Comment);
            }

        }

        #endregion
    }
}
