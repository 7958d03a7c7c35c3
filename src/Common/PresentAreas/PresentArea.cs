using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 呈现区域（个人空间、群组、频道、后台管理等）及其主题设置
    /// </summary>
    [Serializable]
    public class PresentArea
    {
        /// <summary>
        /// 呈现区域ID
        /// </summary>
        public int PresentAreaID { get; set; }

        /// <summary>
        /// 主题所在目录，如"~/Themes/Manages/"
        /// </summary>
        public string ThemeLocation { get; set; }

        /// <summary>
        /// 默认主题
        /// </summary>
        public string DefaultTheme { get; set; }

        /// <summary>
        /// 默认皮肤
        /// </summary>
        public string DefaultAppearance { get; set; }

        /// <summary>
        /// 是否允许选择主题
        /// </summary>
        public bool EnableThemes { get; set; }
    }
}
