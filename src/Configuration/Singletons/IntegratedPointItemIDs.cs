/*
 * Returns the shared instance for integrated point item IDs. This type declares no IDs of its own,
 * only the private constructor and Instance().
 */
namespace DalroNia.Configuration
{
    /// <summary>
    /// 综合积分项目ID（各应用通过扩展方法添加）
    /// </summary>
    public class IntegratedPointItemIDs
    {
        /// <summary>
        /// The only instance, created during type initialization.
        /// </summary>
        private static readonly IntegratedPointItemIDs _instance = new IntegratedPointItemIDs();

        private IntegratedPointItemIDs()
        {
        }

        public static IntegratedPointItemIDs Instance()
        {
            return _instance;
        }
    }
}
