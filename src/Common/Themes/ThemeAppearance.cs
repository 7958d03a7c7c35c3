using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 主题的皮肤（来自主题目录的 Theme.config）
    /// </summary>
    [Serializable]
    public class ThemeAppearance
    {
        /// <summary>
        /// 所属主题（目录名）
        /// </summary>
        public string Theme { get; set; }

        /// <summary>
        /// 皮肤名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 样式文件（相对于主题目录）
        /// </summary>
        public string Css { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 预览图
        /// </summary>
        public string PreviewImage { get; set; }

        /// <summary>
        /// 大预览图
        /// </summary>
        public string PreviewLargeImage { get; set; }

        /// <summary>
        /// 标志图片的URL
        /// </summary>
        public string LogoUrl { get; set; }

        /// <summary>
        /// 唯一标识："主题@皮肤"
        /// </summary>
        public string Key
        {
            // For example, Theme "Default" and Name "Blue" give "Default@Blue". A null part
            // becomes empty, so an unnamed appearance gives "Default@".
            get { return Theme + "@" + Name; }
        }

        /// <summary>
        /// 样式文件相对于主题位置的路径："主题/样式文件"
        /// </summary>
        public string CssFileNameWithPath
        {
            // For example, Theme "Default" and Css "blue.css" give "Default/blue.css". Css is not
            // trimmed, so "/blue.css" gives "Default//blue.css".
            get { return Theme + "/" + Css; }
        }
    }
}
