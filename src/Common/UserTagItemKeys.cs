/*
 * A member-less class with a single static instance and a private constructor, so only that one
 * instance exists.
 */
namespace DalroNia.Common
{
    /// <summary>
    /// 用户标签项目标识（各应用通过扩展方法添加）
    /// </summary>
    public class UserTagItemKeys
    {
        private static readonly UserTagItemKeys _instance = new UserTagItemKeys();

        private UserTagItemKeys()
        {
        }

        public static UserTagItemKeys Instance()
        {
            return _instance;
        }
    }
}
