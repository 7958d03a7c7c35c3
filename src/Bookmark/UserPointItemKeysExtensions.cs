/*
 * Adds the bookmark application's point keys to UserPointItemKeys as extension methods. Each
 * returns a fixed string whatever instance it is called on. The keys cover creating and deleting a
 * bookmark, creating and deleting a bookmark comment, voting on a bookmark, and
 * RecommendedBookmark.
 */
using System.Configuration.Provider;
using System.Runtime.Remoting.Messaging;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Utils;
using DalroNia.Club;


namespace DalroNia.Bookmark
{
	public static class UserPointItemKeysExtensions
	{
        public static string CreateUserBookmark(this UserPointItemKeys userPointItemKeys)
        {
            return "CreateUserBookmark";
        }

        public static string DeleteUserBookmark(this UserPointItemKeys userPointItemKeys)
        {
            return "DeleteUserBookmark";
        }

        public static string CreateBookmarkComment(this UserPointItemKeys userPointItemKeys)
        {
            return "CreateBookmarkComment";
        }

        public static string DeleteBookmarkComment(this UserPointItemKeys userPointItemKeys)
        {
            return "DeleteBookmarkComment";
        }

        public static string VoteBookmark(this UserPointItemKeys userPointItemKeys)
        {
            return "VoteBookmark";
        }

        public static string RecommendedBookmark(this UserPointItemKeys userPointItemKeys)
        {
            return "RecommendedBookmark";
        }
	}
}
