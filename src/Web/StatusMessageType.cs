namespace DalroNia.Web
{
    /// <summary>
    /// 操作状态提示的类型（TempData["StatusMessageType"] 中也以整数 1/0/-1 保存，名称不同而含义相同者取同一值）
    /// </summary>
    public enum StatusMessageType
    {
        /// <summary>
        /// 操作失败
        /// </summary>
        Error = -1,
        /// <summary>
        /// Failure shares -1 with Error, so the two compare equal and ToString may give either
        /// name.
        /// </summary>
        Failure = -1,

        /// <summary>
        /// 提示
        /// </summary>
        Hint = 0,

        /// <summary>
        /// 操作成功
        /// </summary>
        Success = 1,
        OperateSucceed = 1
    }
}
