/*
 * Theme manager for the club present area: every club shows the area's default theme and
 * appearance, saving a per-club choice throws NotSupportedException, and theme management is
 * granted to content administrators and club managers. One instance is created when the type
 * initializes and returned by Instance().
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;

using DalroNia.Club;
using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Web
{
    /// <summary>
    /// 群组空间的主题和皮肤管理器：群组不保存自己的主题，使用呈现区域的默认主题和皮肤
    /// </summary>
    public class ClubPresentAreaThemeManager : PresentAreaThemeManager
    {
        private static volatile ClubPresentAreaThemeManager _instance = new ClubPresentAreaThemeManager();
        /// <summary>
        /// One entry; LayoutModes returns this same list object, so a caller that changes it
        /// changes it for every caller.
        /// </summary>
        private readonly IList<string> layoutModes = new List<string>() { "13" };

        private ClubPresentAreaThemeManager()
        {
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        public static ClubPresentAreaThemeManager Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 呈现区域ID
        /// </summary>
        public override int PresentAreaID
        {
            get { return PresentAreaIDs.Instance().ClubDomain(); }
        }

        /// <summary>
        /// 获取当前页面应使用的主题名
        /// </summary>
        public override string GetSelectedThemeName(ControllerContext controllerContext)
        {
            // The controller context is ignored, so all clubs get the same theme.
            return PresentArea.DefaultTheme;
        }

        /// <summary>
        /// 获取当前页面选择的主题的皮肤名
        /// </summary>
        public override string GetSelectedThemeAppearanceName(ControllerContext controllerContext)
        {
            return PresentArea.DefaultAppearance;
        }

        /// <summary>
        /// 群组没有保存主题和皮肤的数据
        /// </summary>
        public override void SavaThemeAndAppearance(ControllerContext controllerContext, string themeName, string themeAppearanceName)
        {
            throw new NotSupportedException("群组使用呈现区域的默认主题和皮肤");
        }

        /// <summary>
        /// 群组的管理者和内容管理员可以管理主题
        /// </summary>
        public override bool HasThemeManagerPermission(int ownerID, User user)
        {
            // Without a user there is no permission; otherwise content administrators pass before
            // the club manager check runs for ownerID.
            if (user == null)
                return false;

            return user.IsContentAdministrator || ClubMembers.HasClubManagerPermission(ownerID, user);
        }

        /// <summary>
        /// 布局模式
        /// </summary>
        public override IList<string> LayoutModes
        {
            get { return layoutModes; }
        }
    }
}
