/*
 * Turns three bookmark events into activity feed entries: saving a bookmark, commenting on one,
 * and voting for one. Init attaches the three handlers to the BookmarkEventManager, so nothing is
 * recorded until it has run. Each handler finds the acting user and stops for missing or anonymous
 * users. It then looks up the configured activity item, stops if there is none, and writes a
 * UserActivity for the actor. When the bookmark is public and the actor's settings allow sending
 * that item key, it also writes a FriendActivity for receivers drawn from the actor's friends.
 */
using System.Collections.Generic;
using System.Web;
using System.Xml;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Utils;
using DalroNia.Web;

namespace DalroNia.Bookmark.Modules
{
    public class DisposeActivityForBookmark : IBookmarkModule
    {
        /// <summary>
        /// Computed once from site settings when the type is first used. With the setting on, it
        /// holds a target attribute that opens links in a new window; otherwise it is empty. Later
        /// changes to the setting do not reach this value while the process runs.
        /// </summary>
        private static readonly string HyperlinkTargetOfUserActivity =
            SiteSettingsManager.GetSiteSettings().OpenNewWindowInUserActivity ? "target=\"_blank\"" : string.Empty;

        /// <summary>
        /// The XmlNode is not read here; Init only makes the three event subscriptions.
        /// </summary>
        public void Init(BookmarkEventManager em, XmlNode node)
        {
            em.AfterUserBookmarkChange += this.em_AfterUserBookmarkChange;
            em.AfterBookmarkCommentChange += this.em_AfterBookmarkCommentChange;
            em.VoteBookmark += this.em_VoteBookmark;
        }

        private void em_AfterUserBookmarkChange(UserBookmark userBookmark, GlobalEventArgs e)
        {
            // Only newly created user bookmarks produce activity; updates and deletes pass through
            // with no effect.
            if (e.State == ObjectState.Create) {
                User uesr = Users.GetUser(userBookmark.UserID);
                // A missing or anonymous user ends the handler before either the user entry or the
                // friend entry is written.
                if (uesr == null || uesr.IsAnonymous) {
                    return;
                }

                string actitityItemKey = ActivityItemKeys.Instance().NewUserBookmark();
                // The item supplies the ApplicationID and ActivityItemID stamped on both entries.
                // If the key has no registered activity item, nothing is created.
                ActivityItem item = Activities.GetActivityItem(actitityItemKey);
                if (item == null) return;

                UserActivity userActitiy = new UserActivity();
                userActitiy.ApplicationID = item.ApplicationID;
                userActitiy.ActivityItemID = item.ItemID;
                userActitiy.LeadingActorUserID = uesr.UserID;
                userActitiy.LeadingActor = uesr.DisplayName;
                // The user feed shows the plain display name, while the friend entry below wraps
                // the name in a link through PRIBENIXHtmlHelper.
                userActitiy.Subject = string.Format("{0} 收藏了网摘 {1}", uesr.DisplayName, GetBookmarkTitleWithHyperlink(userBookmark));
                // The body goes through HtmlUtils.TrimHtml with a limit of 250, and the friend
                // entry uses the same limit.
                userActitiy.Body = HtmlUtils.TrimHtml(userBookmark.Body, 250);
                // Visibility follows the user's copy of the bookmark, so a private save still
                // records an activity, marked as not public.
                userActitiy.IsPublic = userBookmark.IsPublic;
                userActitiy.RelativeItemID = userBookmark.BookmarkID;
                userActitiy.RelativeItemName = userBookmark.Title;
                Activities.CreateUserActivity(userActitiy);

                //创建好友动态
                if (userBookmark.IsPublic) {
                    // Reached only for public saves. The actor's own activity settings then decide
                    // whether this item key may be pushed to friends.
                    UserActivitySettings settings = Activities.GetUserActivitySettings(uesr.UserID);
                    if (settings.IsAllowedInActivityItemsOfSending(actitityItemKey)) {
                        FriendActivity friendActivity = new FriendActivity();
                        friendActivity.ApplicationID = item.ApplicationID;
                        friendActivity.ActivityItemID = item.ItemID;
                        friendActivity.LeadingActorUserID = uesr.UserID;
                        friendActivity.LeadingActor = uesr.DisplayName;
                        friendActivity.Subject = string.Format("{0} 收藏了网摘 {1}", PRIBENIXHtmlHelper.Instance().UserDisplayNameLink(uesr), GetBookmarkTitleWithHyperlink(userBookmark));
                        friendActivity.Body = HtmlUtils.TrimHtml(userBookmark.Body, 250);
                        friendActivity.RelativeItemID = userBookmark.BookmarkID;
                        friendActivity.RelativeItemName = userBookmark.Title;

                        // Receivers are resolved per item key, so the returned list, not this
                        // handler, decides who gets the friend entry.
                        List<int> receiverUserIDList = Activities.GetFriendActivityReceiverUserIDsFromFriends(uesr, actitityItemKey);
                        Activities.CreateFriendActivity(friendActivity, receiverUserIDList);
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same flow as a new save but reacts to new comments. The subject links the
        /// commented bookmark, the body is the comment text, and RelativeItemID carries the
        /// comment's ID rather than the bookmark's.
        /// </summary>
        private void em_AfterBookmarkCommentChange(BookmarkComment bookmarkComment, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Create) {
                User user = Users.GetUser(bookmarkComment.UserID);
                if (user == null || user.IsAnonymous) {
                    return;
                }

                // The comment only carries a bookmark ID, so the bookmark is loaded for its linked
                // title and its IsPublic flag, which sets the visibility of both entries.
                DalroNia.Bookmark.Bookmark bookmark = Bookmarks.GetBookmark(bookmarkComment.BookmarkID, false);

                string actitityItemKey = ActivityItemKeys.Instance().NewBookmarkComment();
                ActivityItem item = Activities.GetActivityItem(actitityItemKey);
                if (item == null) return;

                UserActivity userActitiy = new UserActivity();
                userActitiy.ApplicationID = item.ApplicationID;
                userActitiy.ActivityItemID = item.ItemID;
                userActitiy.LeadingActorUserID = user.UserID;
                userActitiy.LeadingActor = user.DisplayName;
                userActitiy.IsPublic = bookmark.IsPublic;
                userActitiy.Subject = string.Format("{0} 评论了网摘 {1}", user.DisplayName, GetBookmarkTitleWithHyperlink(bookmark));
                userActitiy.Body = HtmlUtils.TrimHtml(bookmarkComment.Comment, 250);
                userActitiy.RelativeItemID = bookmarkComment.CommentID;
                Activities.CreateUserActivity(userActitiy);

                //创建好友动态
                if (bookmark.IsPublic) {
                    UserActivitySettings settings = Activities.GetUserActivitySettings(user.UserID);
                    if (settings.IsAllowedInActivityItemsOfSending(actitityItemKey)) {
                        FriendActivity friendActivity = new FriendActivity();
                        friendActivity.ApplicationID = item.ApplicationID;
                        friendActivity.ActivityItemID = item.ItemID;
                        friendActivity.LeadingActorUserID = user.UserID;
                        friendActivity.LeadingActor = user.DisplayName;
                        friendActivity.Subject = string.Format("{0} 评论了网摘 {1}", PRIBENIXHtmlHelper.Instance().UserDisplayNameLink(user), GetBookmarkTitleWithHyperlink(bookmark));
                        friendActivity.Body = HtmlUtils.TrimHtml(bookmarkComment.Comment, 250);
                        friendActivity.RelativeItemID = bookmarkComment.CommentID;

                        List<int> receiverUserIDList = Activities.GetFriendActivityReceiverUserIDsFromFriends(user, actitityItemKey);
                        Activities.CreateFriendActivity(friendActivity, receiverUserIDList);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other two handlers, this one makes no ObjectState check, so every vote event
        /// by a registered user leads to an activity. These entries carry no body, only the subject
        /// and the bookmark references.
        /// </summary>
        private void em_VoteBookmark(BookmarkVote bookmarkVote, GlobalEventArgs e)
        {
            User user = Users.GetUser(bookmarkVote.UserID);
            if (user == null || user.IsAnonymous) {
                return;
            }

            DalroNia.Bookmark.Bookmark bookmark = Bookmarks.GetBookmark(bookmarkVote.BookmarkID, false);

            string actitityItemKey = ActivityItemKeys.Instance().NewBookmarkVote();
            ActivityItem item = Activities.GetActivityItem(actitityItemKey);
            if (item == null) return;

            UserActivity userActitiy = new UserActivity();
            userActitiy.ApplicationID = item.ApplicationID;
            userActitiy.ActivityItemID = item.ItemID;
            userActitiy.LeadingActorUserID = user.UserID;
            userActitiy.LeadingActor = user.DisplayName;
            userActitiy.Subject = string.Format("{0} 支持了网摘 {1}", user.DisplayName, GetBookmarkTitleWithHyperlink(bookmark));
            userActitiy.IsPublic = bookmark.IsPublic;
            userActitiy.RelativeItemID = bookmark.BookmarkID;
            userActitiy.RelativeItemName = bookmark.Title;
            Activities.CreateUserActivity(userActitiy);

            //创建好友动态
            if (bookmark.IsPublic) {
                UserActivitySettings settings = Activities.GetUserActivitySettings(user.UserID);
                if (settings.IsAllowedInActivityItemsOfSending(actitityItemKey)) {
                    FriendActivity friendActivity = new FriendActivity();
                    friendActivity.ApplicationID = item.ApplicationID;
                    friendActivity.ActivityItemID = item.ItemID;
                    friendActivity.LeadingActorUserID = user.UserID;
                    friendActivity.LeadingActor = user.DisplayName;
                    friendActivity.Subject = string.Format("{0} 支持了网摘 {1}", PRIBENIXHtmlHelper.Instance().UserDisplayNameLink(user), GetBookmarkTitleWithHyperlink(bookmark));
                    friendActivity.RelativeItemID = bookmark.BookmarkID;
                    friendActivity.RelativeItemName = bookmark.Title;

                    List<int> receiverUserIDList = Activities.GetFriendActivityReceiverUserIDsFromFriends(user, actitityItemKey);
                    Activities.CreateFriendActivity(friendActivity, receiverUserIDList);
                }
            }
        }

        /// <summary>
        /// Builds the anchor used in subjects from three parts: the shared target attribute, the
        /// bookmark page URL from SiteUrls, and the HTML-encoded title. For the title "A&amp;B" the
        /// link text becomes "A&amp;amp;B". With new-window links off, the empty attribute leaves
        /// two spaces after the tag name.
        /// </summary>
        private static string GetBookmarkTitleWithHyperlink(UserBookmark userBookmark)
        {
            return string.Format("<a {0} href=\"{1}\">{2}</a>", HyperlinkTargetOfUserActivity, SiteUrls.Instance().ShowBookmark(userBookmark.BookmarkID), HttpUtility.HtmlEncode(userBookmark.Title));
        }

        /// <summary>
        /// Produces the same markup from a Bookmark. The comment and vote handlers use this
        /// overload because they load the bookmark instead of receiving a user's copy.
        /// </summary>
        private static string GetBookmarkTitleWithHyperlink(DalroNia.Bookmark.Bookmark bookmark)
        {
            return string.Format("<a {0} href=\"{1}\">{2}</a>", HyperlinkTargetOfUserActivity, SiteUrls.Instance().ShowBookmark(bookmark.BookmarkID), HttpUtility.HtmlEncode(bookmark.Title));
        }
    }
}
