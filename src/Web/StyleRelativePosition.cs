namespace DalroNia.Web
{
    /// <summary>
    /// 样式表在页头中的相对位置
    /// </summary>
    public enum StyleRelativePosition
    {
        /// <summary>
        /// 放在页头已有内容之前
        /// </summary>
        First = 0,

        /// <summary>
        /// 放在页头已有内容之后
        /// </summary>
        Last = 1
    }
}
