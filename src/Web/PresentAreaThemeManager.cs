/*
 * Abstract base for theme managers, one per present area. Subclasses supply the area ID, the
 * selected theme and appearance names, saving, the permission check and the layout modes. The
 * shared PresentArea property looks the area up by that ID.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;

using DalroNia.Common;

namespace DalroNia.Web
{
    /// <summary>
    /// 呈现区域主题管理器
    /// </summary>
    public abstract class PresentAreaThemeManager
    {
        /// <summary>
        /// 获取选中的主题名称
        /// </summary>
        public abstract string GetSelectedThemeName(ControllerContext controllerContext);

        /// <summary>
        /// 获取选中的皮肤名称
        /// </summary>
        public abstract string GetSelectedThemeAppearanceName(ControllerContext controllerContext);

        /// <summary>
        /// 保存主题及皮肤
        /// </summary>
        public abstract void SavaThemeAndAppearance(ControllerContext controllerContext, string themeName, string themeAppearanceName);

        /// <summary>
        /// 是否有管理主题的权限
        /// </summary>
        public abstract bool HasThemeManagerPermission(int ownerID, User user);

        /// <summary>
        /// 布局模式
        /// </summary>
        public abstract IList<string> LayoutModes { get; }

        /// <summary>
        /// 呈现区域ID
        /// </summary>
        public abstract int PresentAreaID { get; }

        /// <summary>
        /// 呈现区域
        /// </summary>
        public PresentArea PresentArea
        {
            get
            {
                // The area is looked up again on every read, with no caching here. An ID with no
                // present area throws ArgumentException, so callers such as the view pages reading
                // ThemeLocation fail instead of getting null.
                PresentArea presentArea = PresentAreas.GetPresentArea(PresentAreaID, false);
                if (presentArea == null)
                    throw new ArgumentException("presentAreaID is not valide");

                return presentArea;
            }
        }
    }
}
