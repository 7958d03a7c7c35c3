/*
 * Three event modules turn member actions into follow-up records. The two notice modules subscribe
 * to service events for new private messages, replies and new guestbook posts, build a
 * NoticeRecord for the other party and hand it to the notice processor. DisposeActivityForUser
 * subscribes to profile-update and avatar events, creates a public user activity and, if the
 * user's settings allow, a matching friend activity. Each handler first looks up its configured
 * notice or activity item by key and stops if none exists, and none runs until Init attaches it.
 */
using DalroNia.Utils;
using DalroNia.Application;
using DalroNia.Configuration;

namespace DalroNia.Common.Modules
{
    /// <summary>
    /// 当收到私信时向用户发提醒.
    /// </summary>
    public class DisposeNoticeForPrivateMessage : IServiceModule
    {
        /// <summary>
        /// Attaches both handlers to the service event manager; the XML node is not read.
        /// </summary>
        public void Init(ServiceEventManager em, System.Xml.Linq.XElement node)
        {
            em.NewPrivateMessage += new PrivateMessageEventHandler(em_NewPrivateMessage);
            em.ReplyPrivateMessage += new PrivateMessageEventHandler(em_ReplyPrivateMessage);
        }

        /// <summary>
        /// Acts only when the event state is Create; the receiver of the message is notified, with
        /// the sender as leading actor.
        /// </summary>
        private void em_NewPrivateMessage(PrivateMessage pm, PrivateMessagePost privateMessagePost, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Create)
            {
                string itemKey = NoticeItemKeys.Instance().NewPrivateMessage();
                NoticeItem noticeItem = NoticeSettingsManager.GetNoticeItem(itemKey);
                // Without a configured notice item for this key, no notice is built.
                if (noticeItem == null) return;

                //获取发送者
                User senderUser = null;
                senderUser = Users.GetUser(pm.SenderUserID, false);

                //获取接收者
                User receiverUser = null;
                receiverUser = Users.GetUser(pm.ReceiverUserID, false);

                // If either ID does not resolve to a user, no notice is sent.
                if (senderUser == null || receiverUser == null) return;

                NoticeRecord noticeRecord = new NoticeRecord();
                noticeRecord.ApplicationID = ApplicationIDs.Instance().User();
                noticeRecord.NoticeItemID = noticeItem.ItemID;
                noticeRecord.NoticeItemKey = noticeItem.ItemKey;
                noticeRecord.UserID = receiverUser.UserID;            //接收者UserID
                noticeRecord.Receiver = receiverUser.UserName;        //接收者UserName
                noticeRecord.LeadingActorUserID = pm.SenderUserID;
                // Takes the sender name stored on the message rather than the looked-up user's
                // display name, unlike the reply handler.
                noticeRecord.LeadingActor = pm.Sender;
                noticeRecord.LeadingActorUrl = SiteUrls.Instance().UserChannelHome(noticeRecord.LeadingActorUserID, UserDomainSpecialAppIDs.Instance().Home());
                noticeRecord.RelativeItemID = pm.ThreadID;
                noticeRecord.RelativeItemName = pm.Subject;
                // The message link is keyed by the receiver's user name and the thread ID.
                noticeRecord.RelativeItemUrl = SiteUrls.Instance().ShowPrivateMessage(receiverUser.UserName, pm.ThreadID);
                // The title pattern is chosen by the receiver's language and filled with a
                // display-name link to the sender.
                noticeRecord.Subject = string.Format(ResourceManager.GetString("Title_Pattern_Notice_NewPrivateMessage", receiverUser.Language,ApplicationIDs.Instance().User()), DalroNia.Web.PRIBENIXHtmlHelper.Instance().UserDisplayNameLink(senderUser, true));
                noticeRecord.Body = pm.Body;
                
                // Hands the finished record to the notice processor from the factory.
                NoticeProcessorFactory.Instance().ProcessNotice(noticeRecord);
            }
        }

        /// <summary>
        /// Runs for every event state and picks the direction from the reply's author: if the
        /// thread's original sender wrote it, the original receiver is notified, otherwise the
        /// original sender is. Example: A starts a thread to B, B replies, so
        /// privateMessagePost.UserID is B's, the else branch runs, A becomes the recipient and B
        /// the leading actor.
        /// </summary>
        private void em_ReplyPrivateMessage(PrivateMessage pm, PrivateMessagePost privateMessagePost, GlobalEventArgs e)
        {
            User receiverUser = null;
            User senderUser = null;
            //根据发送者和接收者，判断通知应当发给谁
            if (privateMessagePost.UserID == pm.SenderUserID)
            {
                receiverUser = Users.GetUser(pm.ReceiverUserID, false);
                senderUser = Users.GetUser(pm.SenderUserID, false);
            }
            else
            {
                receiverUser = Users.GetUser(pm.SenderUserID, false);
                senderUser = Users.GetUser(pm.ReceiverUserID, false);
            }

            // If either side does not resolve to a user, the reply produces no notice.
            if (receiverUser == null || senderUser == null) return;

            // Reuses the new-private-message notice item, so replies and new messages share one
            // notice type.
            string itemKey = NoticeItemKeys.Instance().NewPrivateMessage();
            NoticeItem noticeItem = NoticeSettingsManager.GetNoticeItem(itemKey);
            if (noticeItem == null) return;

            NoticeRecord noticeRecord = new NoticeRecord();
            // Records the Friend application ID, while the new-message handler records User.
            noticeRecord.ApplicationID = ApplicationIDs.Instance().Friend();
            noticeRecord.NoticeItemID = noticeItem.ItemID;
            noticeRecord.NoticeItemKey = noticeItem.ItemKey;
            noticeRecord.UserID = receiverUser.UserID;            //收信人
            noticeRecord.Receiver = receiverUser.UserName;        //收信人
            noticeRecord.LeadingActorUserID = senderUser.UserID;
            // Uses the looked-up replier's display name as the leading actor.
            noticeRecord.LeadingActor = senderUser.DisplayName;
            noticeRecord.LeadingActorUrl = SiteUrls.Instance().UserChannelHome(noticeRecord.LeadingActorUserID, UserDomainSpecialAppIDs.Instance().Home());
            noticeRecord.RelativeItemID = pm.ThreadID;
            noticeRecord.RelativeItemName = pm.Subject;
            noticeRecord.RelativeItemUrl = SiteUrls.Instance().ShowPrivateMessage(receiverUser.UserName, pm.ThreadID);
            // Unlike the new-message handler, the title pattern is chosen by the replier's
            // language and the event's application ID rather than the recipient's language.
            noticeRecord.Subject = string.Format(ResourceManager.GetString("Title_Pattern_Notice_NewPrivateMessage", senderUser.Language,e.ApplicationID), DalroNia.Web.PRIBENIXHtmlHelper.Instance().UserDisplayNameLink(senderUser, true));
            // The body comes from the reply post, not from the thread's message.
            noticeRecord.Body = privateMessagePost.Body;

            NoticeProcessorFactory.Instance().ProcessNotice(noticeRecord);
        }
    }

    /// <summary>
    /// 处理留言状态改变时的提醒.
    /// </summary>
    public class DisposeNoticeForGuestBook : IServiceModule
    {
        /// <summary>
        /// Computed once, when the class is first used, from the site settings at that moment;
        /// later changes to the setting do not reach this field.
        /// </summary>
        private static readonly string HyperlinkTargetOfUserActivity = SiteSettingsManager.GetSiteSettings().OpenNewWindowInUserActivity ? "target=\"_blank\"" : string.Empty;

        public void Init(ServiceEventManager em, System.Xml.Linq.XElement node)
        {
            em.AfterGuestbookPostChange += new GuestbookPostEventHandler(em_AfterGuestbookPostChange);
        }

        /// <summary>
        /// Handles only newly created posts in the User application. The recipient is the author of
        /// the parent post for a reply, otherwise the user whose ID equals the post's GuestbookID.
        /// </summary>
        private void em_AfterGuestbookPostChange(GuestbookPost post, GlobalEventArgs e)
        {
            if (e.ApplicationID == ApplicationIDs.Instance().User() && e.State == ObjectState.Create)
            {
                User postuser = Users.GetUser(post.UserID, false);
                if (postuser == null) return;

                User receiveUser = null;

                //回复别人时，提醒被回复者
                if (post.ParentID > 0)
                {
                    GuestbookPost parentPost = UserGuestbookManager.Instance().GetGuestbookPost(post.ParentID, false);
                    // A reply whose parent post cannot be found aborts instead of falling back to
                    // the guestbook owner.
                    if (parentPost == null) return;
                    receiveUser = Users.GetUser(parentPost.UserID, false);
                }

                //没有被回复的人则提醒留言主人
                if (receiveUser == null)
                    receiveUser = Users.GetUser(post.GuestbookID, false);
                // A reply whose parent author cannot be found falls back to the owner; only if
                // that lookup also fails is the notice dropped.
                if (receiveUser == null) return;

                //如果是自己的状态，则无需设置提醒
                if (postuser.UserID == receiveUser.UserID) return;

                string itemKey = NoticeItemKeys.Instance().NewGuestBookPost();
                NoticeItem noticeItem = NoticeSettingsManager.GetNoticeItem(itemKey);
                if (noticeItem == null) return;

                NoticeRecord noticeRecord = new NoticeRecord();
                noticeRecord.ApplicationID = ApplicationIDs.Instance().User();
                noticeRecord.NoticeItemID = noticeItem.ItemID;
                noticeRecord.NoticeItemKey = noticeItem.ItemKey;
                noticeRecord.UserID = receiveUser.UserID;                    //收信人
                // Receiver takes the display name here, whereas the private-message handlers store
                // the user name.
                noticeRecord.Receiver = receiveUser.DisplayName;             //收信人
                noticeRecord.LeadingActorUserID = postuser.UserID;
                noticeRecord.LeadingActor = postuser.DisplayName;
                noticeRecord.LeadingActorUrl = SiteUrls.Instance().UserChannelHome(noticeRecord.LeadingActorUserID, UserDomainSpecialAppIDs.Instance().Home());

                // Replies and top-level posts use different title patterns, both looked up in the
                // recipient's language.
                if (post.ParentID > 0)
                    noticeRecord.Subject = string.Format(ResourceManager.GetString("Title_Pattern_Notice_NewUserGuestBookPostBack", receiveUser.Language,ApplicationIDs.Instance().User()), DalroNia.Web.PRIBENIXHtmlHelper.Instance().UserDisplayNameLink(postuser, true)); //像<A>用户</A>回复了你1条<Classify/>
                else
                    noticeRecord.Subject = string.Format(ResourceManager.GetString("Title_Pattern_Notice_NewUserGuestBookPost", receiveUser.Language, ApplicationIDs.Instance().User()), DalroNia.Web.PRIBENIXHtmlHelper.Instance().UserDisplayNameLink(postuser,true)); //像<A>用户</A>给了你1条<Classify/>
                noticeRecord.Body = post.Body;
                noticeRecord.RelativeItemID = post.PostID;
                noticeRecord.RelativeItemName = post.Subject;
                // Instead of a RelativeItemUrl, this notice sets ProcessUrl to the recipient's
                // guestbook post list.
                noticeRecord.ProcessUrl = SiteUrls.Instance().ListGuestBookPosts(receiveUser.UserName);

                NoticeProcessorFactory.Instance().ProcessNotice(noticeRecord);
            }
        }
    }

    /// <summary>
    /// 当
    /// 1.用户更新资料;
    /// 2.上传头像;
    /// 时生成用户动态和好友动态.
    /// </summary>
    public class DisposeActivityForUser : IGlobalModule
    {
        public void Init(GlobalEventManager gem, System.Xml.XmlNode node)
        {
            gem.AfterUserChange += new UserEventHandler(gem_AfterUserChange);
            gem.UpdateAvatar += new UserEventHandler(gem_UpdateAvatar);
        }

        /// <summary>
        /// Acts only on Update state; other states produce no activity.
        /// </summary>
        private void gem_AfterUserChange(User user, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Update)
            {
                string itemKey = ActivityItemKeys.Instance().UpdateProfile();
                ActivityItem activityItem = Activities.GetActivityItem(itemKey);
                // Without a configured activity item for the key, neither the user activity nor
                // the friend activity is created.
                if (activityItem == null) return;

                //初始化用户动态
                UserActivity activity = new UserActivity();
                activity.ApplicationID = activityItem.ApplicationID; 
                activity.ActivityItemID = activityItem.ItemID;
                activity.LeadingActorUserID = user.UserID;
                activity.LeadingActor = user.DisplayName;
                activity.Subject = string.Format(ResourceManager.GetString("Title_Pattern_Activity_UpdateProfile", user.Language ,ApplicationIDs.Instance().User()), DalroNia.Web.PRIBENIXHtmlHelper.Instance().UserDisplayNameLink(user, true));
                // The user's own activity is marked public without consulting any setting.
                activity.IsPublic = true;

                //发送并初始化用户动态
                Activities.CreateUserActivity(activity);

                //获取用户对动态内容的显示设置 
                UserActivitySettings setting = Activities.GetUserActivitySettings(user.UserID, false);
                // The user activity has already been created at this point; the friend copy is
                // sent only if the user's settings allow this item key among items being sent.
                if (setting.IsAllowedInActivityItemsOfSending(itemKey))
                {
                    //初始化好友动态
                    FriendActivity activity1 = new FriendActivity();
                    activity1.ApplicationID = activityItem.ApplicationID;
                    activity1.ActivityItemID = activityItem.ItemID;
                    activity1.LeadingActorUserID = user.UserID; 
                    activity1.LeadingActor = user.DisplayName;
                    // Reuses the already formatted subject, so friends receive the text in the
                    // acting user's language.
                    activity1.Subject = activity.Subject;

                    //获取需要向其发送好友动态的用户UserID集合
                    System.Collections.Generic.List<int> receiversOfFriendActivity = Activities.GetFriendActivityReceiverUserIDsFromFriends(user, itemKey);

                    //发送并初始化好友动态
                    Activities.CreateFriendActivity(activity1, receiversOfFriendActivity);
                }
            }
            return;
        }
        /// <summary>
        /// Runs for every avatar event without checking the state, building the same user and
        /// friend activity pair as the profile handler with the avatar item key and title pattern.
        /// </summary>
        private void gem_UpdateAvatar(User user, GlobalEventArgs e)
        {
            string itemKey = ActivityItemKeys.Instance().UpdateAvatar();
            ActivityItem activityItem = Activities.GetActivityItem(itemKey);
            // Without a configured activity item for the avatar key, nothing is created.
            if (activityItem == null) return;

            //初始化用户动态
            UserActivity activity = new UserActivity();
            activity.ApplicationID = activityItem.ApplicationID; 
            activity.ActivityItemID = activityItem.ItemID;
            activity.LeadingActorUserID = user.UserID;
            activity.LeadingActor = user.DisplayName;
            activity.Subject = string.Format(ResourceManager.GetString("Title_Pattern_Activity_UpdateAvatar", user.Language,ApplicationIDs.Instance().User()), DalroNia.Web.PRIBENIXHtmlHelper.Instance().UserDisplayNameLink(user,true));
            activity.IsPublic = true;

            //发送并初始化用户动态
            Activities.CreateUserActivity(activity);

            //获取用户对动态内容的显示设置
            UserActivitySettings setting = Activities.GetUserActivitySettings(user.UserID, false);
            // Same gate as the profile handler: the friend activity goes out only when the user's
            // sending settings allow the avatar item.
            if (setting.IsAllowedInActivityItemsOfSending(itemKey))
            {
                //初始化好友动态
                FriendActivity activity1 = new FriendActivity();
                activity1.ApplicationID = activityItem.ApplicationID;
                activity1.ActivityItemID = activityItem.ItemID;
                activity1.LeadingActorUserID = user.UserID; 
                activity1.LeadingActor = user.DisplayName;
                activity1.Subject = activity.Subject;

                //获取需要向其发送好友动态的用户UserID集合
                System.Collections.Generic.List<int> receiversOfFriendActivity = Activities.GetFriendActivityReceiverUserIDsFromFriends(user, itemKey);

                //发送并初始化好友动态
                Activities.CreateFriendActivity(activity1, receiversOfFriendActivity);
            }
        }
    }
}
