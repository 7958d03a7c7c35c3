/*
 * Publishes activity feed entries when a forum thread or post is newly created in the forum
 * application. Each handler builds a user activity for the author and may copy it to the author's
 * friends; new threads in club groups also create a club activity that is sent to every member.
 * GetIsPublic decides visibility from the thread's group area, the application switches and the
 * audit status. GetForumPostSubjectWithHyperlink builds the HTML link used in the subject text.
 */
namespace DalroNia.Forum.Modules
{
    using System.Data;
    using System.Collections.Generic;
    using System.Web;
    using System.Xml.Linq;
    using DalroNia.Common;
    using DalroNia.Utils;
    using DalroNia.Web;
    using DalroNia.Configuration;

    public class DisposeActivityForForum : IForumModule
    {
        /// <summary>
        /// Read from site settings once, when the type is first used, so later changes to the
        /// setting do not reach this value until the application restarts.
        /// </summary>
        private static readonly string HyperlinkTargetOfUserStory = SiteSettingsManager.GetSiteSettings().OpenNewWindowInUserActivity ? @"target=""_blank""" : string.Empty;

        public void Init(ForumEventManager eventManager, XElement node)
        {
            eventManager.AfterForumThreadChange += new ForumThreadEventHandler(eventManager_AfterForumThreadChange);
            eventManager.AfterForumPostChange += new ForumPostEventHandler(eventManager_AfterForumPostChange);
        }

        /// <summary>
        /// Ignores updates and events from other applications; only a new post in the forum
        /// application produces activities.
        /// </summary>
        void eventManager_AfterForumPostChange(ForumPost forumPost, GlobalEventArgs e)
        {
            if (e.ApplicationID == ApplicationIDs.Instance().Forum() && e.State == ObjectState.New)
            {
                Common.User leader = DalroNia.Common.Users.GetUser(forumPost.UserID, false);
                // A post whose author can no longer be loaded produces no activity.
                if (leader == null)
                    return;
                string activityItemKey = ActivityItemKeys.Instance().NewForumPost();
                DalroNia.Common.ActivityItem activityItem = Common.Activities.GetActivityItem(activityItemKey);
                // The thread is loaded to resolve the group and build the link. A missing group
                // ends the handler without creating any activity.
                ForumThread forumThread = ForumThreads.GetThread(forumPost.ThreadID, false);
                ForumSectionGroup group = ForumSectionGroups.GetGroup(forumThread.GroupID, true);
                if (group == null)
                    return;
                // Visibility is decided from the thread, not from the post.
                bool isPublic = GetIsPublic(forumThread);
                //1).产生成员活动
                Common.UserActivity activity = new Common.UserActivity();
                activity.ApplicationID = activityItem.ApplicationID;
                activity.ActivityItemID = activityItem.ItemID;
                activity.LeadingActorUserID = leader.UserID;
                activity.LeadingActor = leader.DisplayName;
                // The resource pattern, in the author's language, receives the author's linked
                // display name as {0} and the linked thread subject as {1}.
                activity.Subject = string.Format(ResourceManager.GetString("Title_Pattern_Activity_NewForumPost", leader.Language, e.ApplicationID)
                    , PRIBENIXHtmlHelper.Instance().UserDisplayNameLink(leader, true)
                    , GetForumPostSubjectWithHyperlink(forumThread, forumPost)
                    );
                // The body is cut down to 250 by HtmlUtils.TrimHtml before it is stored.
                activity.Body = HtmlUtils.TrimHtml(forumPost.Body, 250);
                // A post is public only if it is itself approved and its thread qualifies as
                // public. For example, an approved post in a thread of a non-public club stays
                // private.
                if (forumPost.AuditingStatus == AuditingStatuses.Approved && isPublic)
                    activity.IsPublic = true;
                else
                    activity.IsPublic = false;

                activity.RelativeItemID = forumPost.PostID;
                activity.RelativeItemName = forumPost.Subject;
                Common.Activities.CreateUserActivity(activity);

                //好友活动
                if (isPublic)
                {
                    Common.UserActivitySettings setting = Common.Activities.GetUserActivitySettings(leader.UserID, false);

                    if (setting.IsAllowedInActivityItemsOfSending(activityItemKey))
                    {
                        Common.FriendActivity friendActivity = new Common.FriendActivity();
                        friendActivity.ApplicationID = activityItem.ApplicationID;
                        friendActivity.ActivityItemID = activityItem.ItemID;
                        friendActivity.LeadingActorUserID = leader.UserID;
                        friendActivity.LeadingActor = leader.DisplayName;
                        friendActivity.Subject = activity.Subject;
                        friendActivity.Body = HtmlUtils.TrimHtml(forumPost.Body, 250);

                        friendActivity.RelativeItemID = forumPost.PostID;
                        friendActivity.RelativeItemName = forumPost.Subject;
                        friendActivity.ApplicationID = activityItem.ApplicationID;
                        var receiverIDs = Common.Activities.GetFriendActivityReceiverUserIDsFromFriends(leader, activityItemKey);
                        Common.Activities.CreateFriendActivity(friendActivity, receiverIDs);
                    }
                }
            }
        }


        void eventManager_AfterForumThreadChange(ForumThread forumThread, GlobalEventArgs e)
        {
            // Same filter as the post handler: only new threads in the forum application pass.
            if (e.ApplicationID == ApplicationIDs.Instance().Forum() && e.State == ObjectState.New)
            {
                Common.User leader = DalroNia.Common.Users.GetUser(forumThread.UserID, false);
                if (leader == null)
                    return;
                string activityItemKey = ActivityItemKeys.Instance().NewForumThread();
                // The activity item supplies the application and item IDs that are copied onto
                // every activity built below.
                DalroNia.Common.ActivityItem activityItem = Common.Activities.GetActivityItem(activityItemKey);

                bool isPublic = GetIsPublic(forumThread);
                //1).产生成员活动
                Common.UserActivity activity = new Common.UserActivity();
                activity.ApplicationID = activityItem.ApplicationID;
                activity.ActivityItemID = activityItem.ItemID;
                activity.LeadingActorUserID = leader.UserID;
                activity.LeadingActor = leader.DisplayName;
                activity.Subject = string.Format(ResourceManager.GetString("Title_Pattern_Activity_NewForumThread", leader.Language, e.ApplicationID)
                    , PRIBENIXHtmlHelper.Instance().UserDisplayNameLink(leader, true)
                    , GetForumPostSubjectWithHyperlink(forumThread, null)
                    );
                activity.Body = HtmlUtils.TrimHtml(forumThread.Body, 250);
                // The thread's own approval is already part of GetIsPublic, so isPublic is used
                // here as it is.
                if (isPublic)
                    activity.IsPublic = true;
                else
                    activity.IsPublic = false;

                activity.RelativeItemID = forumThread.ThreadID;
                activity.RelativeItemName = forumThread.Subject;
                DalroNia.Common.Activities.CreateUserActivity(activity);
                // Friend copies of a thread depend on its audit status being in the forum's
                // allowed scope, not on isPublic, so this step is not limited by the visibility
                // computed above.
                if (DalroNia.Common.Auditings.IsInAllowScope(forumThread.AuditingStatus, ApplicationIDs.Instance().Forum()))
                {
                Common.UserActivitySettings setting = Common.Activities.GetUserActivitySettings(leader.UserID, false);

                if (setting.IsAllowedInActivityItemsOfSending(activityItemKey))
                {
                    Common.FriendActivity friendActivity = new Common.FriendActivity();
                    friendActivity.ApplicationID = activityItem.ApplicationID;
                    friendActivity.ActivityItemID = activityItem.ItemID;
                    friendActivity.LeadingActorUserID = leader.UserID;
                    friendActivity.LeadingActor = leader.DisplayName;
                    friendActivity.Subject = activity.Subject;
                    friendActivity.Body = HtmlUtils.TrimHtml(forumThread.Body, 250);

                    friendActivity.RelativeItemID = forumThread.ThreadID;
                    friendActivity.RelativeItemName = forumThread.Subject;
                    friendActivity.ApplicationID = activityItem.ApplicationID;
                    var receiverIDs = Common.Activities.GetFriendActivityReceiverUserIDsFromFriends(leader, activityItemKey);
                    Common.Activities.CreateFriendActivity(friendActivity, receiverIDs);
                }
                }
                //2).如果它是一个俱乐部板块的主题，那么则也会产生俱乐部活动
                if (forumThread.GroupID <= 0)
                    return;

                // The group is loaded again here; only groups in the club area lead to a club
                // activity.
                ForumSectionGroup group = ForumSectionGroups.GetGroup(forumThread.GroupID, false);
                if (group.PresentAreaID == PresentAreaIDs.Instance().ClubDomain())
                {

                    Club.ClubActivity clubActivity = new DalroNia.Club.ClubActivity();
                    clubActivity.ApplicationID = ApplicationIDs.Instance().Forum();
                    clubActivity.ClubID = group.OwnerID;
                    clubActivity.LeadingActorUserID = leader.UserID;
                    clubActivity.LeadingActor = leader.DisplayName;
                    // The club subject is a fixed literal followed by the thread link rather than
                    // a resource pattern, so it is not localised per user.
                    clubActivity.Subject = string.Format(" 发布了论坛主题 {0}", GetForumPostSubjectWithHyperlink(forumThread, null));
                    clubActivity.Body = activity.Body;
                    clubActivity.RelativeItemID = forumThread.ThreadID;
                    clubActivity.RelativeItemName = forumThread.Subject;
                    DalroNia.Club.ClubActivities.CreateClubActivity(clubActivity);

                    // Members are notified only once the activity has been stored with a positive
                    // ID.
                    if (clubActivity.ActivityID > 0)
                    {
                        // Requests all members in one page by using the largest SQL int as the
                        // page size, then collects their user IDs for SendToClubMembers.
                        PagingDataSet<DalroNia.Club.ClubMember> members = DalroNia.Club.ClubMembers.GetMembers(clubActivity.ClubID, null, null, DalroNia.Utils.ValueHelper.GetSqlMaxInt(), 1, false);
                        var clubMemberUserIDs = new System.Collections.Generic.List<int>();

                        foreach (DalroNia.Club.ClubMember member in members.Records)
                        {
                            clubMemberUserIDs.Add(member.UserID);
                        }

                        DalroNia.Club.ClubActivities.SendToClubMembers(clubActivity.ActivityID, ApplicationIDs.Instance().Forum(), clubMemberUserIDs);
                    }
                }
            }
        }

        #region 私有函数

        /// <summary>
        /// Returns true only for approved threads in one of two cases: a channel group with the
        /// forum application enabled, or a club group with the club application enabled and an
        /// existing public club. Threads without a group (GroupID 0 or below) and groups in any
        /// other area are never public.
        /// </summary>
        private static bool GetIsPublic(ForumThread forumThread)
        {
            if (forumThread.GroupID <= 0)
                return false;

            ForumSectionGroup group = ForumSectionGroups.GetGroup(forumThread.GroupID, false);
            bool isPublic = false;

            if (group.PresentAreaID == PresentAreaIDs.Instance().Channel())
            {
                if (DalroNia.Common.Applications.IsEnabled(ApplicationIDs.Instance().Forum()))
                {
                    if (forumThread.AuditingStatus == AuditingStatuses.Approved)
                        isPublic = true;
                }
            }
            else if (group.PresentAreaID == PresentAreaIDs.Instance().ClubDomain())
            {
                if (DalroNia.Common.Applications.IsEnabled(DalroNia.Club.ApplicationIDsExtensions.Club(ApplicationIDs.Instance())))
                {
                    DalroNia.Club.Club club = DalroNia.Club.Clubs.GetClub(group.OwnerID, false);
                    if (club != null && club.IsPublic && forumThread.AuditingStatus == AuditingStatuses.Approved)
                    {
                        isPublic = true;
                    }
                }
            }

            return isPublic;
        }

        /// <summary>
        /// Builds an anchor whose href points to the thread, or to the given child post when one is
        /// passed. Channel groups use channel URLs and every other area uses club-domain URLs. If
        /// the relevant application is off or the club is missing, the href stays empty but the
        /// anchor is still returned; a thread with no group yields an empty string instead.
        /// </summary>
        private static string GetForumPostSubjectWithHyperlink(ForumThread forumThread, ForumPost child)
        {
            string sectionUrl = string.Empty;
            if (forumThread.GroupID <= 0)
                return string.Empty;

            ForumSectionGroup group = ForumSectionGroups.GetGroup(forumThread.GroupID, false);

            if (group.PresentAreaID == PresentAreaIDs.Instance().Channel())
            {
                if (DalroNia.Common.Applications.IsEnabled(ApplicationIDs.Instance().Forum()))
                {
                    if (child != null)
                        sectionUrl = SiteUrls.Instance().ShowForumThreadGotoLastPost(forumThread.ThreadID, child.PostID);
                    else
                        sectionUrl = SiteUrls.Instance().ShowForumThread(forumThread.ThreadID);
                }
            }
            else
            {
                if (DalroNia.Common.Applications.IsEnabled(DalroNia.Club.ApplicationIDsExtensions.Club(ApplicationIDs.Instance())))
                {
                    DalroNia.Club.Club club = DalroNia.Club.Clubs.GetClub(group.OwnerID, false);
                    if (club == null)
                        sectionUrl = string.Empty;
                    else if (child != null)
                        sectionUrl = SiteUrls.Instance().ShowForumThreadGotoLastPostInClub(club.DomainName, forumThread.ThreadID, child.PostID);
                    else
                        sectionUrl = SiteUrls.Instance().ShowForumThreadInClub(club.DomainName, forumThread.ThreadID);
                }
            }

            // The subject is HTML-encoded, and the target attribute comes from the static setting
            // read when the type was loaded.
            return string.Format(@"<a {0} href=""{1}"">{2}</a>", HyperlinkTargetOfUserStory, sectionUrl, HttpUtility.HtmlEncode(forumThread.Subject));
        }

        #endregion
    }
}
