/*
 * Returns exception type names by calling ToString() on members of DalroNia.Common.ExceptionType,
 * which gives the member name, so the strings follow the enum if a member is renamed.
 */
namespace DalroNia.Configuration
{
    /// <summary>
    /// 异常类型名称（对应 ExceptionType 的成员名）
    /// </summary>
    public class ExceptionTypes
    {
        private static readonly ExceptionTypes _instance = new ExceptionTypes();

        private ExceptionTypes()
        {
        }

        public static ExceptionTypes Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 拒绝访问
        /// </summary>
        public string AccessDenied()
        {
            // AccessDenied() and GeneralAccessDenied() both return the NoPermission name. Code
            // that compares these strings cannot tell the two cases apart.
            return DalroNia.Common.ExceptionType.NoPermission.ToString();
        }

        /// <summary>
        /// 一般性拒绝访问
        /// </summary>
        public string GeneralAccessDenied()
        {
            return DalroNia.Common.ExceptionType.NoPermission.ToString();
        }

        /// <summary>
        /// 数据提供者错误
        /// </summary>
        public string DataProvider()
        {
            return DalroNia.Common.ExceptionType.DataProvider.ToString();
        }
    }
}
