/*
 * Turns the creation of event threads, posts, members, photos and photo comments into
 * activity-feed entries by subscribing to the event manager's after-change events. Each handler
 * acts only on ObjectState.Create and first looks up the activity item for its key, returning
 * without writing anything when the item is missing. Every handler writes a user activity. When
 * the event is public and the actor's sending settings allow the key, it also writes a friend
 * activity for receivers chosen from the actor's friends. A new thread that belongs to a club also
 * produces a club activity that is sent to every member. The static helpers build the link and
 * image HTML used in subjects and bodies.
 */
using System.Collections.Generic;
using System.Text;
using System.Web;
using DalroNia.Common;
using DalroNia.Club;
using System.Xml.Linq;
using DalroNia.Utils;
using DalroNia.Web;
using DalroNia.Configuration;

namespace DalroNia.Event.Modules
{
    /// <summary>
    /// 处理事件相关的活动信息
    /// </summary>
    public class DisposeActivityForEvent : IEventModule
    {
        /// <summary>
        /// Set once by the static initializer, so a later change to the OpenNewWindowInUserActivity
        /// site setting does not reach this class while the process runs. When the setting is off,
        /// the anchors built below get an empty attribute slot.
        /// </summary>
        private static readonly string HyperlinkTargetOfUserActivity = SiteSettingsManager.GetSiteSettings().OpenNewWindowInUserActivity ? ("target=\"_blank\"") : string.Empty;

        #region IEventModule 成员

        /// <summary>
        /// Each call adds another handler to all five events, so calling Init twice on the same
        /// manager would write every activity twice. The node argument is not read.
        /// </summary>
        public void Init(EventEventManager em, System.Xml.Linq.XElement node)
        {
            em.AfterEventChange += new EventEventHandler(em_AfterEventChange);
            em.AfterEventPostChange += new EventPostEventHandler(em_AfterEventPostChange);
            em.AfterEventMemberChange += new EventMemberEventHandler(em_AfterEventMemberChange);
            em.AfterEventPhotoChange += new EventPhotoEventHandler(em_AfterEventPhotoChange);
            em.AfterEventPhotoCommentChange += new EventPhotoCommentEventHandler(em_AfterEventPhotoCommentChange);
        }

        /// <summary>
        /// Reaches the event through two lookups, comment to photo by AttachmentID and then photo
        /// to event thread by EventID. It returns without writing if the user, the photo or the
        /// thread is missing. The subject links to the photo, not to the event.
        /// </summary>
        void em_AfterEventPhotoCommentChange(EventPhotoComment eventPhotoComment, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Create)
            {
                //---Generate user activity---
                //Get the activity item key
                string activityItemKey = ActivityItemKeys.Instance().NewEventPhotoComment();

                ActivityItem item = Activities.GetActivityItem(activityItemKey);
                if (item == null) return;

                User user = Users.GetUser(eventPhotoComment.UserID);
                if (user == null) return;

                EventPhoto photo = EventPhotos.GetEventPhoto(eventPhotoComment.AttachmentID, false);
                if (photo == null) return;

                EventThread eventThread = EventThreads.GetEvent(photo.EventID);
                if (eventThread == null) return;

                //User Activity
                UserActivity ua = new UserActivity();
                ua.ApplicationID = item.ApplicationID;
                ua.ActivityItemID = item.ItemID;
                ua.LeadingActorUserID = user.UserID;
                ua.LeadingActor = user.DisplayName;
                // The localized pattern is looked up in the commenter's language and receives two
                // arguments, the actor's display-name link and the photo's link.
                ua.Subject = string.Format(ResourceManager.GetString("Title_Pattern_Activity_NewEventPhotoComment", user.Language, e.ApplicationID), PRIBENIXHtmlHelper.Instance().UserDisplayNameLink(user, true), GetEventPhotoNameWithHyperlink(photo));
                ua.Body = GetEventPhotoHtml(photo, 50);
                // Visibility is copied from the event, so comments on photos of a private event
                // produce non-public user activities.
                ua.IsPublic = eventThread.IsPublic;
                ua.RelativeItemID = photo.AttachmentID;
                ua.RelativeItemName = photo.FriendlyFileName;
                Activities.CreateUserActivity(ua);

                // Friend activities are only written for public events; for a private event the
                // user activity is the only record.
                if (eventThread.IsPublic)//Create friend activity
                {
                    UserActivitySettings settings = Activities.GetUserActivitySettings(user.UserID);
                    // The actor's own settings can block sending this item key to friends; the
                    // user activity above has already been written either way.
                    if (settings.IsAllowedInActivityItemsOfSending(activityItemKey))//If the activity can be created
                    {
                        FriendActivity fa = new FriendActivity();
                        fa.ApplicationID = item.ApplicationID;
                        fa.ActivityItemID = item.ItemID;
                        fa.LeadingActorUserID = user.UserID;
                        fa.LeadingActor = user.DisplayName;
                        // The friend entry reuses the user subject so both feeds show the same
                        // text. The body is rebuilt with the same 50-pixel image.
                        fa.Subject = ua.Subject;
                        fa.Body = GetEventPhotoHtml(photo, 50);
                        fa.RelativeItemID = photo.AttachmentID;
                        fa.RelativeItemName = photo.FriendlyFileName;

                        //Get re-received user ids
                        List<int> receiverUserIDs = Activities.GetFriendActivityReceiverUserIDsFromFriends(user, activityItemKey);
                        Activities.CreateFriendActivity(fa, receiverUserIDs);
                    }
                }
            }
        }

        /// <summary>
        /// Besides user and friend activities, this handler also fans the new event out to its club
        /// when ClubID is positive. It returns if the item or the creator is missing.
        /// </summary>
        void em_AfterEventChange(EventThread eventThread, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Create)
            {
                //---Generate user activity---
                //Get the activity item key
                string activityItemKey = ActivityItemKeys.Instance().NewEventThread();

                ActivityItem item = Activities.GetActivityItem(activityItemKey);
                if (item == null) return;

                User user = Users.GetUser(eventThread.UserID);
                if (user == null) return;

                //User Activity
                UserActivity ua = new UserActivity();
                ua.ApplicationID = item.ApplicationID;
                ua.ActivityItemID = item.ItemID;
                ua.LeadingActorUserID = user.UserID;
                ua.LeadingActor = user.DisplayName;
                ua.Subject = string.Format(ResourceManager.GetString("Title_Pattern_Activity_NewEventThread", user.Language, e.ApplicationID), PRIBENIXHtmlHelper.Instance().UserDisplayNameLink(user, true), GetEventNameWithHyperlink(eventThread));
                ua.IsPublic = eventThread.IsPublic;
                ua.RelativeItemID = eventThread.EventID;
                ua.RelativeItemName = eventThread.EventName;
                // ua.Body is not assigned in this handler, so the club activity below copies
                // whatever Body a new UserActivity holds.
                Activities.CreateUserActivity(ua);

                //Create friend activity
                if (eventThread.IsPublic)
                {
                    UserActivitySettings settings = Activities.GetUserActivitySettings(user.UserID);
                    if (settings.IsAllowedInActivityItemsOfSending(activityItemKey))//If the activity can be created
                    {
                        FriendActivity fa = new FriendActivity();
                        fa.ApplicationID = item.ApplicationID;
                        fa.ActivityItemID = item.ItemID;
                        fa.LeadingActorUserID = user.UserID;
                        fa.LeadingActor = user.DisplayName;
                        fa.Subject = ua.Subject;
                        fa.RelativeItemID = eventThread.EventID;
                        fa.RelativeItemName = eventThread.EventName;

                        //Get re-received user ids
                        List<int> receiverUserIDs = Activities.GetFriendActivityReceiverUserIDsFromFriends(user, activityItemKey);
                        Activities.CreateFriendActivity(fa, receiverUserIDs);
                    }
                }

                //输出到圈子中
                if (eventThread.ClubID > 0)
                {
                    ClubActivity ca = new ClubActivity();
                    // The club entry takes its application ID from ApplicationIDs rather than from
                    // the activity item.
                    ca.ApplicationID = ApplicationIDs.Instance().Event();
                    ca.ClubID = eventThread.ClubID;
                    ca.LeadingActorUserID = user.UserID;
                    ca.LeadingActor = user.DisplayName;
                    // Uses the same pattern as the user subject, but passes string.Empty in the
                    // actor slot, so the club subject carries only the event link.
                    ca.Subject = string.Format(ResourceManager.GetString("Title_Pattern_Activity_NewEventThread", user.Language, e.ApplicationID), string.Empty, GetEventNameWithHyperlink(eventThread));
                    ca.Body = ua.Body;
                    ca.RelativeItemID = eventThread.EventID;
                    ca.RelativeItemName = eventThread.EventName;
                    ClubActivities.CreateClubActivity(ca);

                    // Members are fetched and notified only when ActivityID is positive after
                    // CreateClubActivity.
                    if (ca.ActivityID > 0)
                    {
                        //获取所有成员
                        PagingDataSet<ClubMember> members = ClubMembers.GetMembers(ca.ClubID, null, null, ValueHelper.GetSafeSqlInt(int.MaxValue), 1);
                        // The member query asks for page 1 with a page size derived from
                        // int.MaxValue, so all members are expected in that one page. Each
                        // member's UserID becomes a receiver.
                        List<int> receiverUserIDs = new List<int>();
                        foreach (var member in members.Records)
                        {
                            receiverUserIDs.Add(member.UserID);
                        }
                        //发送到成员
                        ClubActivities.SendToClubMembers(ca.ActivityID, ApplicationIDs.Instance().Event(), receiverUserIDs);
                    }
                }
            }
        }

        /// <summary>
        /// The subject links to the parent event. The body is the post text shortened by
        /// HtmlUtils.TrimHtml with a limit of 250. Unlike the photo handlers, RelativeItemName is
        /// not set.
        /// </summary>
        void em_AfterEventPostChange(EventPost eventPost, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Create)
            {
                //---Generate user activity---
                //Get the activity item key
                string activityItemKey = ActivityItemKeys.Instance().NewEventPost();

                ActivityItem item = Activities.GetActivityItem(activityItemKey);
                if (item == null) return;

                User user = Users.GetUser(eventPost.UserID);
                if (user == null) return;

                EventThread eventThread = EventThreads.GetEvent(eventPost.EventID);

                //User Activity
                UserActivity ua = new UserActivity();
                ua.ApplicationID = item.ApplicationID;
                ua.ActivityItemID = item.ItemID;
                ua.LeadingActorUserID = user.UserID;
                ua.LeadingActor = user.DisplayName;
                ua.Subject = string.Format(ResourceManager.GetString("Title_Pattern_Activity_NewEventPost", user.Language, e.ApplicationID), PRIBENIXHtmlHelper.Instance().UserDisplayNameLink(user, true), GetEventNameWithHyperlink(eventThread));
                // The friend activity below trims the body again with the same limit, so both
                // feeds carry the same text.
                ua.Body = HtmlUtils.TrimHtml(eventPost.Body, 250);
                ua.IsPublic = eventThread.IsPublic;
                ua.RelativeItemID = eventPost.PostID;
                Activities.CreateUserActivity(ua);
                
                //Create friend activity
                if (eventThread.IsPublic)
                {
                    UserActivitySettings settings = Activities.GetUserActivitySettings(user.UserID);
                    if (settings.IsAllowedInActivityItemsOfSending(activityItemKey))//If the activity can be created
                    {
                        FriendActivity fa = new FriendActivity();
                        fa.ApplicationID = item.ApplicationID;
                        fa.ActivityItemID = item.ItemID;
                        fa.LeadingActorUserID = user.UserID;
                        fa.LeadingActor = user.DisplayName;
                        fa.Subject = ua.Subject;
                        fa.Body = HtmlUtils.TrimHtml(eventPost.Body, 250);
                        fa.RelativeItemID = eventPost.PostID;

                        //Get re-received user ids
                        List<int> receiverUserIDs = Activities.GetFriendActivityReceiverUserIDsFromFriends(user, activityItemKey);
                        Activities.CreateFriendActivity(fa, receiverUserIDs);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one continues when the user lookup returns null. In that
        /// case LeadingActorUserID keeps its default value, and the display name and link come from
        /// helper calls given null.
        /// </summary>
        void em_AfterEventMemberChange(EventMember eventMember, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Create)
            {
                //---Generate user activity---
                //Get the activity item key
                string activityItemKey = ActivityItemKeys.Instance().NewEventMember();

                ActivityItem item = Activities.GetActivityItem(activityItemKey);
                if (item == null) return;

                User user = Users.GetUser(eventMember.UserID);
                EventThread eventThread = EventThreads.GetEvent(eventMember.EventID);
                // A member whose UserID equals the event creator's produces no activity, so the
                // creator's own membership record is not reported.
                if (eventThread.UserID == eventMember.UserID) return;

                //User Activity
                UserActivity ua = new UserActivity();
                ua.ApplicationID = item.ApplicationID;
                ua.ActivityItemID = item.ItemID;
                if (user != null)
                    ua.LeadingActorUserID = user.UserID;
                ua.LeadingActor = PRIBENIXHtmlHelper.Instance().UserDisplayName(user);
                // The pattern language comes from the current request's user rather than from the
                // member, since the member's User may be null.
                ua.Subject = string.Format(ResourceManager.GetString("Title_Pattern_Activity_NewEventMember", Globals.GetCurrentUserLanguage(), e.ApplicationID),
                    PRIBENIXHtmlHelper.Instance().UserDisplayNameLink(user, true), GetEventNameWithHyperlink(eventThread));
                ua.IsPublic = eventThread.IsPublic;
                ua.RelativeItemID = eventMember.MemberID;
                Activities.CreateUserActivity(ua);

                //Create friend activity
                if (user != null && Globals.GetCurrentUser() != null && eventThread.IsPublic)
                {
                    UserActivitySettings settings = Activities.GetUserActivitySettings(user.UserID);
                    if (settings.IsAllowedInActivityItemsOfSending(activityItemKey))//If the activity can be created
                    {
                        FriendActivity fa = new FriendActivity();
                        fa.ApplicationID = item.ApplicationID;
                        fa.ActivityItemID = item.ItemID;
                        fa.LeadingActorUserID = user.UserID;
                        fa.LeadingActor = user.DisplayName;
                        fa.Subject = ua.Subject;
                        fa.RelativeItemID = eventMember.MemberID;

                        //Get re-received user ids
                        List<int> receiverUserIDs = Activities.GetFriendActivityReceiverUserIDsFromFriends(user, activityItemKey);
                        Activities.CreateFriendActivity(fa, receiverUserIDs);
                    }
                }
            }
        }

        /// <summary>
        /// The subject links to the event rather than to the photo. The body is a 50-pixel-high
        /// image of the new photo, and RelativeItemID is the photo's AttachmentID.
        /// </summary>
        void em_AfterEventPhotoChange(EventPhoto eventPhoto, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Create)
            {
                //---Generate user activity---
                //Get the activity item key
                string activityItemKey = ActivityItemKeys.Instance().NewEventPhoto();

                ActivityItem item = Activities.GetActivityItem(activityItemKey);
                if (item == null) return;
                
                User user = Users.GetUser(eventPhoto.UserID);
                if (user == null) return;
                
                EventThread eventThread = EventThreads.GetEvent(eventPhoto.EventID);

                //User Activity
                UserActivity ua = new UserActivity();
                ua.ApplicationID = item.ApplicationID;
                ua.ActivityItemID = item.ItemID;
                ua.LeadingActorUserID = user.UserID;
                ua.LeadingActor = user.DisplayName;
                ua.Subject = string.Format(ResourceManager.GetString("Title_Pattern_Activity_NewEventPhoto", user.Language, e.ApplicationID), PRIBENIXHtmlHelper.Instance().UserDisplayNameLink(user, true), GetEventNameWithHyperlink(eventThread));
                ua.Body = GetEventPhotoHtml(eventPhoto, 50);
                ua.IsPublic = eventThread.IsPublic;
                ua.RelativeItemID = eventPhoto.AttachmentID;
                Activities.CreateUserActivity(ua);

                //Create friend activity
                if (eventThread.IsPublic)
                {
                    UserActivitySettings settings = Activities.GetUserActivitySettings(user.UserID);
                    // The settings check and the receiver lookup call NewEventPhoto() again
                    // instead of using activityItemKey. Both come from the same method, so they
                    // use the same key as the user activity.
                    if (settings.IsAllowedInActivityItemsOfSending(ActivityItemKeys.Instance().NewEventPhoto()))//If the activity can be created
                    {
                        FriendActivity fa = new FriendActivity();
                        fa.ApplicationID = item.ApplicationID;
                        fa.ActivityItemID = item.ItemID;
                        fa.LeadingActorUserID = user.UserID;
                        fa.LeadingActor = user.DisplayName;
                        fa.Subject = ua.Subject;
                        fa.Body = GetEventPhotoHtml(eventPhoto, 50);
                        fa.RelativeItemID = eventPhoto.AttachmentID;

                        //Get re-received user ids
                        List<int> receiverUserIDs = Activities.GetFriendActivityReceiverUserIDsFromFriends(user, ActivityItemKeys.Instance().NewEventPhoto());
                        Activities.CreateFriendActivity(fa, receiverUserIDs);
                    }
                }
            }
        }

        /// <summary>
        /// 获取活动图片名称的链接Html
        /// </summary>
        /// <param name="photo"></param>
        /// <returns></returns>
        private static string GetEventPhotoNameWithHyperlink(EventPhoto photo)
        {
            // Only the file name is HTML-encoded. The URL from SiteUrls and the target attribute
            // are inserted as they are.
            return string.Format("<a {0} href=\"{1}\">{2}</a>", HyperlinkTargetOfUserActivity, SiteUrls.Instance().ShowEventPhoto(photo.AttachmentID), HttpUtility.HtmlEncode(photo.FriendlyFileName));
        }

        /// <summary>
        /// 获取活动图片截取Html
        /// </summary>
        /// <param name="eventPhoto"></param>
        /// <param name="pictureHeight"></param>
        /// <returns></returns>
        public static string GetEventPhotoHtml(EventPhoto eventPhoto, int pictureHeight)
        {
            // Always uses the Medium size variant regardless of the requested height.
            string photoUrl = SiteUrls.Instance().EventPhotoUrl(eventPhoto.AttachmentID, EventPhotoTypes.Medium);
            // Only the height is fixed, so the browser scales the width. For example,
            // pictureHeight 50 gives height="50". The alt text is the encoded file name.
            return string.Format("<img src=\"{0}\" border=\"0\" height=\"{1}\" alt=\"{2}\" />", photoUrl, pictureHeight, HttpUtility.HtmlEncode(eventPhoto.FriendlyFileName));
        }

        /// <summary>
        /// 获取活动名称的链接Html
        /// </summary>
        /// <param name="eventThread"></param>
        /// <returns></returns>
        private static string GetEventNameWithHyperlink(EventThread eventThread)
        {
            // Same anchor shape as the photo link, pointing at ShowEvent for the EventID with the
            // encoded event name as text.
            return string.Format("<a {0} href=\"{1}\">{2}</a>", HyperlinkTargetOfUserActivity, SiteUrls.Instance().ShowEvent(eventThread.EventID), HttpUtility.HtmlEncode(eventThread.EventName));
        }

        #endregion
    }
}
