namespace DalroNia.Common
{
    /// <summary>
    /// 异常类型（名称不同而含义相同者取同一值）
    /// </summary>
    public enum ExceptionType
    {
        /// <summary>
        /// 未定义的一般错误
        /// </summary>
        None = 0,
        /// <summary>
        /// All these aliases are 0, which is also what an unassigned ExceptionType holds, so an
        /// unset type reads as a general error.
        /// </summary>
        Undefined = 0,
        Default = 0,
        General = 0,
        CommonError = 0,
        StandardError = 0,
        OTHER = 0,

        /// <summary>
        /// 自定义消息
        /// </summary>
        Custom = 1,
        UseNameAsErrorMessage = 1,

        /// <summary>
        /// 没有权限
        /// </summary>
        NoPermission = 2,

        /// <summary>
        /// 视图不存在
        /// </summary>
        ViewNotFound = 3,

        /// <summary>
        /// 用户不存在
        /// </summary>
        UserSpecifiedNotFound = 4,
        UserNotFoundException = 4,
        InvalidNotExistUser = 4,

        /// <summary>
        /// 内容不存在
        /// </summary>
        ItemNotExists = 5,
        BookmarkItemNotExist = 5,
        BookmarkNotFound = 5,

        /// <summary>
        /// 私信不存在
        /// </summary>
        PrivateMessageNotFound = 6,

        /// <summary>
        /// 应用程序不存在或未安装
        /// </summary>
        ApplicationProductNotExist = 7,

        /// <summary>
        /// 数据无效
        /// </summary>
        DataIsInvalid = 8,
        /// <summary>
        /// InvalidCategoryName has its own value 9, distinct from DataIsInvalid (8).
        /// </summary>
        InvalidCategoryName = 9,

        /// <summary>
        /// 内容受保护
        /// </summary>
        PostIsProtected = 10,

        /// <summary>
        /// 配置错误
        /// </summary>
        Configuration = 20,
        /// <summary>
        /// DataProviderSettings (21) is a separate value from Configuration (20).
        /// </summary>
        DataProviderSettings = 21,

        /// <summary>
        /// 数据提供者（数据库）错误
        /// </summary>
        DataProvider = 30,
        SQLError = 30,
        /// <summary>
        /// Only SQLError aliases DataProvider (30); the connection failure and connection-string
        /// names have their own values.
        /// </summary>
        SqlConnectionFail = 31,
        SqlConnectionString = 32,
        SQLConnectionStringError = 32,
        InvalidSqlConnectionString = 32
    }
}
