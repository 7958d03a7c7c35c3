/*
 * Service module that awards points for an accepted invitation. Init subscribes the handler to the
 * invitation status event only if points are enabled when the module is initialized. The handler
 * looks up the invite-friend point rule, builds records for the sender and stores them.
 */
using DalroNia.Common;
using System.Xml.Linq;
using DalroNia.Configuration;

namespace DalroNia.Common.Modules
{
    /// <summary>
    /// 处理邀请的事件
    /// </summary>
    public class DisposePointForInvitation : IServiceModule
    {
        /// <summary>
        /// 初始化Module事件，在Init中绑定相应的事件处理方法
        /// </summary>
        public void Init(ServiceEventManager gem, XElement node)
        {
            if (SiteSettingsManager.GetSiteSettings().EnablePoints)
            {
                //绑定事件
                gem.InvitationStatusChange += new InvitationEventHandler(gem_InvitationStatusChange);
            }
        }

        /// <summary>
        /// 邀请之后积分处理
        /// </summary>
        /// <param name="invitation"></param>
        /// <param name="e"></param>
        private void gem_InvitationStatusChange(Invitation invitation, GlobalEventArgs e)
        {
            // The event fires on status changes, but only an invitation whose status is Accepted
            // earns points, and the sender rather than the receiver is credited.
            if (invitation.Status != InvitationStatuses.Accepted)
                return;

            UserPointItemRole item = null;
            string key = UserPointItemKeys.Instance().InviteFriend();
            item = Points.GetUserPointItemRole(key);

            //积分项
            if (item == null)
                return;

            //获得积分接受用户的语言
            User user = Users.GetUser(invitation.SenderUserID, false);
            if (user == null)
                return;
            string multilingualItemName = item.GetMultilingualItemName(Globals.GetCurrentUserLanguage());

            //积分备注
            string remark = string.Format(ResourceManager.GetString("Title_Pattern_Point_InviteFriend", user.Language, ApplicationIDs.Instance().Friend()), invitation.Receiver);

            //积分记录
            var records = Points.PopulateUserPointRecords(item, invitation.SenderUserID, item.GetMultilingualItemName(Globals.GetCurrentUserLanguage()), remark);

            Points.CreateUserPointRecords(records);
        }
    }
}
