namespace DalroNia.Common
{
    /// <summary>
    /// 导航的类型
    /// </summary>
    public enum NavigationTypes
    {
        /// <summary>
        /// 应用程序的导航（由路由生成网址）
        /// </summary>
        ApplicationNavigation = 0,

        /// <summary>
        /// 经典导航（直接使用设置的网址）
        /// </summary>
        ClassicalNavigation = 1
    }
}
