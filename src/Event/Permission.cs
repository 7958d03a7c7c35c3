/*
 * Decides what a user may do with an event, a post or a photo, and whether sign-up is open.
 * Validate first lets administrators through, then builds the user's permission collection. That
 * collection is the user's resolved application permissions merged with one event role chosen from
 * membership, and it is cached per user and event. Owner, membership and per-event flags then
 * decide, and anything else falls to the collection's own Validate. RemoveEventPermissionCache
 * must rebuild the exact cache key to evict it.
 */
using System;
using System.Text;
using System.Collections.Generic;
using DalroNia.Caching;
using DalroNia.Club;
using DalroNia.Common;
using DalroNia.Configuration;


namespace DalroNia.Event
{
    /// <summary>
    /// 活动权限验证
    /// </summary>
    public static class EventPermission
    {
        /// <summary>
        /// An unknown event id yields false rather than throwing.
        /// </summary>
        public static bool Validate(int eventID, User user, string permissionItemKey)
        {
            EventThread thread = EventThreads.GetEvent(eventID, false);
            if (thread == null) return false;

            return Validate(thread, user, permissionItemKey);
        }

        public static bool Validate(EventThread eventThread, User user, string permissionItemKey)
        {
            string exceptiontype = ExceptionTypes.Instance().AccessDenied();

            // The two-argument overload discards the exception type it passes in.
            return Validate(eventThread, user, permissionItemKey, ref exceptiontype);
        }

        public static bool Validate(EventThread eventThread, User user, string permissionItemKey, ref string exceptionType)
        {
            // Administrators and content administrators pass every key before any event checks.
            if (user != null && (user.IsAdministrator || user.IsContentAdministrator)) return true;

            PermissionCollection permissions = GetUserPermissionCollectionForEvent(eventThread, user);


            // Anonymous viewers of a private event are refused, and exceptionType is left as the
            // caller set it.
            if (user == null && !eventThread.IsPublic)
            {
                return false;
            }
            else
            {
                if (eventThread != null && user != null)
                {
                    // The event's creator is allowed every key.
                    if (eventThread.UserID == user.UserID) return true;

                    bool isMember = EventMembers.IsMember(user.UserID, eventThread.EventID, true);
                    bool isManager = EventMembers.IsManager(user.UserID, eventThread.EventID, true);

                    // On a private event every non-member is refused with AccessDenied, whatever
                    // the key.
                    if (!eventThread.IsPublic && !isMember)
                    {
                        exceptionType = ExceptionTypes.Instance().AccessDenied();
                        return false;
                    }

                    // Inviting friends needs a non-denied permission entry and membership;
                    // managers are then allowed and other members follow the event's
                    // AllowMemberInviteFriend flag.
                    if (permissionItemKey == PermissionItemKeys.Instance().InviteFriendJoinEvent())
                    {
                        if (!permissions.ContainsKey(permissionItemKey) || permissions[permissionItemKey] == null) return false;

                        if (permissions[permissionItemKey].AllowType == AllowTypes.Denied) return false;

                        //如果不是会员，则不能邀请好友
                        if (!isMember) return false;

                        //如果是经理，则可以邀请
                        if (isManager) return true;

                        return eventThread.AllowMemberInviteFriend;
                    }
                    else if (permissionItemKey == PermissionItemKeys.Instance().UploadEventPhoto())
                    {
                        // Photo upload uses the same chain as invitations, ending in the event's
                        // AllowMemberUploadPhoto flag.
                        if (!permissions.ContainsKey(permissionItemKey) || permissions[permissionItemKey] == null) return false;
                        if (permissions[permissionItemKey].AllowType == AllowTypes.Denied) return false;

                        //如果不是会员，则不能上传照片
                        if (!isMember) return false;

                        //如果是经理，则可以上传照片
                        if (isManager) return true;

                        return eventThread.AllowMemberUploadPhoto;
                    }




                }


                // Other keys, and all anonymous requests on public events, are decided by the
                // permission collection itself.
                if (permissions.Validate(permissionItemKey))
                {
                    // Even with the permission, anonymous users may create event posts only when
                    // the site enables anonymous posting.
                    if (user == null && permissionItemKey == PermissionItemKeys.Instance().CreateEventPost() && !SiteSettingsManager.GetSiteSettings().EnableAnonymousPosting)
                        return false;

                    return true;
                }
                else
                {
                    // A denial from the collection reports GeneralAccessDenied instead of
                    // AccessDenied.
                    exceptionType = ExceptionTypes.Instance().GeneralAccessDenied();
                    return false;
                }
            }
        }



        /// <summary>
        /// 获取会员权限
        /// </summary>
        private static PermissionCollection GetUserPermissionCollectionForEvent(EventThread eventThread, User user)
        {
            // Anonymous users and a missing event both map to 0, e.g. user 12 on event 5 gives
            // "UserPermission:12-{app}-EventID:5"; RemoveEventPermissionCache must keep this
            // format.
            string cachekey = string.Format("UserPermission:{0}-{1}-EventID:{2}", user == null ? 0 : user.UserID, ApplicationIDs.Instance().Event(), eventThread == null ? 0 : eventThread.EventID);
            PermissionCollection permissions = CacheRepository.Get(cachekey, false) as PermissionCollection;
            if (permissions == null)
            {
                PermissionCollection permissions1 = Permissions.ResolveUserPermission(user, ApplicationIDs.Instance().Event());//获取个人权限
                // The role permissions are merged into the result of Clone(), not into the
                // collection ResolveUserPermission returned.
                permissions = permissions1.Clone();

                //系统用户才有以下操作
                if (user != null && eventThread != null)
                {
                    EventMember member = EventMembers.GetEventMember(user.UserID, eventThread.EventID, true);
                    if (member != null)
                    {
                        Role role = null;
                        // Branch order matters: an approved non-manager gets the member role even
                        // if they own the event, and an unapproved non-manager who isn't the owner
                        // gets no role.
                        if (member.IsApproved && !member.IsManager)//会员和类别管理员
                            role = Roles.GetRole(UserRoleNames.Instance().EventMember(), false);
                        else if (member.IsManager && user.UserID != eventThread.UserID)//类别管理员和创建者都是经理
                            role = Roles.GetRole(UserRoleNames.Instance().EventManager(), false);
                        else if (user.UserID == eventThread.UserID)//类别创建者有获取owner角色
                            role = Roles.GetRole(UserRoleNames.Instance().Owner(), false);

                        if (role != null)
                        {
                            PermissionCollection roleCollect = Permissions.GetPermissionItemRolesInUserRole(role.RoleID, ApplicationIDs.Instance().Event());//获取对应角色的权限
                            permissions.Merge(roleCollect);
                        }
                    }
                }


                // The merged collection stays cached until changed, so membership changes need
                // RemoveEventPermissionCache to take effect.
                CacheRepository.Add(cachekey, permissions, CachingExpirationTypes.UntilChanged);
            }
            return permissions;
        }

        /// <summary>
        /// 是否可以设置授权权限
        /// </summary>
        public static bool ValidateSetPermission(EventThread eventThread, User user, string permissionItemKey)
        {
            PermissionCollection permissions = GetUserPermissionCollectionForEvent(eventThread, user);
            // Unlike Validate, there is no administrator shortcut here; only a present, non-denied
            // entry counts.
            if (!permissions.ContainsKey(permissionItemKey) || permissions[permissionItemKey] == null) return false;
            if (permissions[permissionItemKey].AllowType == AllowTypes.Denied) return false;

            return true;
        }


        /// <summary>
        /// 是否可以管理活动帖子
        /// </summary>
        public static bool ValidateEventPost(EventPost eventPost, User user)
        {
            // Only content administrators, managers of the post's event, or the post's author may
            // manage it.
            if (user == null) return false;
            if (user.IsContentAdministrator) return true;

            bool isManager = EventMembers.IsManager(user.UserID, eventPost.EventID, false);
            if (isManager) return true;

            if (user.UserID == eventPost.UserID) return true;

            return false;
        }
        /// <summary>
        /// Photos follow the same rule as posts: content administrator, event manager, or uploader.
        /// </summary>
        public static bool ValidateEventPhoto(EventPhoto eventPhoto, User user)
        {
            if (user == null) return false;
            if (user.IsContentAdministrator) return true;

            bool isManager = EventMembers.IsManager(user.UserID, eventPhoto.EventID, false);
            if (isManager) return true;


            if (user.UserID == eventPhoto.UserID) return true;

            return false;
        }






        /// <summary>
        /// 活动是否可以报名
        /// </summary>
        public static bool ValidateSignUp(EventThread eventThread, User user)
        {
            string statusMessage = string.Empty;
            // This overload drops the status message and keeps only the result.
            return ValidateSignUp(eventThread, user, ref statusMessage);
        }
        /// <summary>
        /// 活动是否可以报名
        /// </summary>
        public static bool ValidateSignUp(EventThread eventThread, User user, ref string statusMessageContent)
        {
            // Checks run in a fixed order, and the first failure decides both the result and the
            // message.
            if (eventThread == null) return false;

            if (eventThread.EventStatus != EventStatuses.Open) return false;

            // A LimitCount of 0 means no limit; with limit 20 and SurplusCount 0 sign-up is full.
            if (eventThread.LimitCount > 0 && eventThread.SurplusCount <= 0)
            {
                statusMessageContent = ResourceManager.GetString("Message_SignUpUserAlreadyFullNoSignUp", Globals.GetCurrentUserLanguage(), ApplicationIDs.Instance().Event());
                return false;
            }

            if (user != null)
            {
                // Any existing membership record blocks a second sign-up, approved or not.
                EventMember member = EventMembers.GetEventMember(user.UserID, eventThread.EventID, true);//user的member
                if (member != null)
                {
                    statusMessageContent = ResourceManager.GetString("Message_AlreadySignUpNotAgainSignUp", Globals.GetCurrentUserLanguage(), ApplicationIDs.Instance().Event());
                    return false;
                }
            }


            // The deadline is compared against the server's local current time.
            if (DateTime.Now > eventThread.SignEndTime)
            {
                statusMessageContent = ResourceManager.GetString("Message_PastEventSignUpEndTimeNoSignUp", Globals.GetCurrentUserLanguage(), ApplicationIDs.Instance().Event());
                return false;
            }

            //俱乐部活动
            if (eventThread.IsClubEvent && eventThread.IsOnlyAllowClubMemberSignUp)
            {
                statusMessageContent = ResourceManager.GetString("Message_EventAdministratorNotAllowDirectSignUp", Globals.GetCurrentUserLanguage(), ApplicationIDs.Instance().Event());
                // The message is set even when a club member is allowed, so callers must check the
                // result before showing it.
                return user != null && ClubMembers.IsClubMember(eventThread.ClubID, user.UserID);
            }

            //匿名
            if (user == null)
            {
                statusMessageContent = ResourceManager.GetString("Message_EventAdministratorNotAllowDirectSignUp", Globals.GetCurrentUserLanguage(), ApplicationIDs.Instance().Event());
                // Here too the message is set before returning the event's anonymous sign-up flag.
                return eventThread.IsAllowAnonymousUserSignUp;
            }

            return true;
        }





        internal static void RemoveEventPermissionCache(int userID, int eventID)
        {
            // This must produce the same key as GetUserPermissionCollectionForEvent, or the stale
            // entry stays cached.
            string cachekey = string.Format("UserPermission:{0}-{1}-EventID:{2}", userID, ApplicationIDs.Instance().Event(), eventID);
            CacheRepository.Remove(cachekey);
        }

    }

}
