/*
 * Turns newly created mini-blog threads and comments into activity feed entries. Init subscribes
 * two handlers to the event manager's after-change events, and each handler acts only when the
 * event state is Create. A handler looks up the activity item for its key. It stops if that item
 * is missing or if the author is null or anonymous. Otherwise it writes one user activity for the
 * author. If the author's activity settings allow sending that key, it also writes one friend
 * activity for the receiver IDs computed from the author's friends.
 */
using System.Collections.Generic;
using System.Xml;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Web;

namespace DalroNia.MiniBlog.Modules
{
    public class DisposeActivityForMiniBlog : IMiniBlogModule
    {
        /// <summary>
        /// Hooks both handlers onto the event manager; changes raised before Init runs produce no
        /// activities.
        /// </summary>
        public void Init(MiniBlogEventManager em, XmlNode node)
        {
            em.AfterMiniBlogThreadChange += em_AfterMiniBlogThreadChange;
            em.AfterMiniBlogCommentChange += em_AfterMiniBlogCommentChange;
        }

        void em_AfterMiniBlogThreadChange(MiniBlogThread thread, GlobalEventArgs e)
        {
            // Only creation produces activities; every other state leaves the feed untouched.
            if (e.State == ObjectState.Create)
            {
                string activityItemKey = ActivityItemKeys.Instance().NewMiniBlogThread();

                ActivityItem activityItem = Activities.GetActivityItem(activityItemKey);
                // Without a configured activity item for this key, neither a user activity nor a
                // friend activity is written.
                if (activityItem == null)
                    return;

                User user = Users.GetUser(thread.UserID);
                // Unknown or anonymous authors get no feed entry, so both this check and the item
                // lookup must pass.
                if (user == null || user.IsAnonymous)
                    return;

                UserActivity userActivity = new UserActivity();
                userActivity.ApplicationID = activityItem.ApplicationID;
                userActivity.ActivityItemID = activityItem.ItemID;
                userActivity.LeadingActorUserID = user.UserID;
                userActivity.LeadingActor = user.DisplayName;
                // The subject is the display name followed by the full thread body.
                // RelativeItemName repeats the body, and RelativeItemID points back to the thread.
                userActivity.Subject = string.Format("{0} 发表了迷你博客： {1}", user.DisplayName, thread.Body);
                userActivity.RelativeItemID = thread.ThreadID;
                userActivity.RelativeItemName = thread.Body; //活动对应的 Item 名 
                Activities.CreateUserActivity(userActivity);

                //好友动态处理
                UserActivitySettings userActivitySettings = Activities.GetUserActivitySettings(user.UserID);
                // The user activity above is always written, but the friend activity is created
                // only if the author's settings allow sending this item key.
                if (userActivitySettings.IsAllowedInActivityItemsOfSending(activityItemKey))
                {
                    FriendActivity friendActivity = new FriendActivity();
                    friendActivity.ApplicationID = activityItem.ApplicationID;
                    friendActivity.ActivityItemID = activityItem.ItemID;
                    friendActivity.LeadingActorUserID = user.UserID;
                    friendActivity.LeadingActor = user.DisplayName;
                    // Unlike the user activity, the friend subject embeds the result of
                    // UserDisplayNameLink rather than the plain display name.
                    friendActivity.Subject = string.Format("{0} 发表了迷你博客：{1}", PRIBENIXHtmlHelper.Instance().UserDisplayNameLink(user), thread.Body);
                    friendActivity.RelativeItemID = thread.ThreadID;
                    friendActivity.RelativeItemName = thread.Body;

                    // Receivers are picked from the author's friends for this key, and one friend
                    // activity is created for the whole ID list.
                    List<int> userIDs = Activities.GetFriendActivityReceiverUserIDsFromFriends(user, activityItemKey);
                    Activities.CreateFriendActivity(friendActivity, userIDs);
                }
            }
        }

        /// <summary>
        /// Follows the same steps as the thread handler, but is keyed by NewMiniBlogComment and
        /// uses the comment's author.
        /// </summary>
        void em_AfterMiniBlogCommentChange(MiniBlogComment comment, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Create)
            {
                string activityItemKey = ActivityItemKeys.Instance().NewMiniBlogComment();

                ActivityItem activityItem = Activities.GetActivityItem(activityItemKey);
                if (activityItem == null)
                    return;

                User user = Users.GetUser(comment.UserID);
                if (user == null || user.IsAnonymous)
                    return;

                // The parent thread is fetched so that its body can appear in both subjects.
                MiniBlogThread thread = MiniBlogs.GetThread(comment.ThreadID);

                UserActivity userActivity = new UserActivity();
                userActivity.ApplicationID = activityItem.ApplicationID;
                userActivity.ActivityItemID = activityItem.ItemID;
                userActivity.LeadingActorUserID = user.UserID;
                userActivity.LeadingActor = user.DisplayName;
                // The subject combines the author name, the thread body passed through
                // StringUtils.Trim with 14, and the full comment body.
                userActivity.Subject = string.Format("{0} 在迷你博客： {1}中回复道：{2}", user.DisplayName, Utils.StringUtils.Trim(thread.Body, 14), comment.Body);
                // The ID refers to the parent thread rather than the comment, while the name holds
                // the comment body.
                userActivity.RelativeItemID = comment.ThreadID;
                userActivity.RelativeItemName = comment.Body; //活动对应的 Item 名 
                Activities.CreateUserActivity(userActivity);

                //好友动态处理
                UserActivitySettings userActivitySettings = Activities.GetUserActivitySettings(user.UserID);
                if (userActivitySettings.IsAllowedInActivityItemsOfSending(activityItemKey))
                {
                    FriendActivity friendActivity = new FriendActivity();
                    friendActivity.ApplicationID = activityItem.ApplicationID;
                    friendActivity.ActivityItemID = activityItem.ItemID;
                    friendActivity.LeadingActorUserID = user.UserID;
                    friendActivity.LeadingActor = user.DisplayName;
                    // This friend subject uses the plain display name, matching the user activity,
                    // whereas the thread handler uses the name link.
                    friendActivity.Subject = string.Format("{0} 在迷你博客： {1}中回复道：{2}", user.DisplayName, Utils.StringUtils.Trim(thread.Body, 14), comment.Body);
                    friendActivity.RelativeItemID = comment.ThreadID;
                    friendActivity.RelativeItemName = comment.Body;

                    List<int> userIDs = Activities.GetFriendActivityReceiverUserIDsFromFriends(user, activityItemKey);
                    Activities.CreateFriendActivity(friendActivity, userIDs);
                }
            }
        }
    }
}
