/*
 * One theme directory with its print flag, default appearance name and appearances;
 * Themes.LoadThemes fills the list. DefaultAppearance picks the appearance whose name matches
 * DefaultAppearanceName ignoring case. If none matches, it builds a placeholder carrying only the
 * theme and name.
 */
using System;
using System.Collections.Generic;

namespace DalroNia.Common
{
    /// <summary>
    /// 呈现区域的一个主题（主题目录及其中的 Theme.config）
    /// </summary>
    [Serializable]
    public class Theme
    {
        /// <summary>
        /// The list is read-only as a reference but its contents are mutable. The loader adds
        /// appearances through the Appearances getter.
        /// </summary>
        private readonly List<ThemeAppearance> appearances = new List<ThemeAppearance>();

        /// <summary>
        /// 主题目录名
        /// </summary>
        public string DirectoryName { get; set; }

        /// <summary>
        /// 是否使用打印样式
        /// </summary>
        public bool EnablePrintCSS { get; set; }

        /// <summary>
        /// 默认皮肤名
        /// </summary>
        public string DefaultAppearanceName { get; set; }

        /// <summary>
        /// 主题的皮肤
        /// </summary>
        public List<ThemeAppearance> Appearances
        {
            get { return appearances; }
        }

        /// <summary>
        /// 默认皮肤（Theme.config 中没有登记时为只有名称的皮肤）
        /// </summary>
        public ThemeAppearance DefaultAppearance
        {
            get
            {
                // The match ignores case, so a default of "Blue" finds an appearance named "blue".
                ThemeAppearance appearance = appearances.Find(a => string.Equals(a.Name, DefaultAppearanceName, StringComparison.OrdinalIgnoreCase));
                if (appearance == null)
                {
                    // A new placeholder is built on every access and is not added to the list. Its
                    // Css is null, so CssFileNameWithPath yields "directory/".
                    appearance = new ThemeAppearance();
                    appearance.Theme = DirectoryName;
                    appearance.Name = DefaultAppearanceName;
                }
                return appearance;
            }
        }
    }
}
