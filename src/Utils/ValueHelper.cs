/*
 * Clamps DateTime and int values into the range SQL Server datetime and int columns accept,
 * pinning out-of-range values to the nearest limit instead of passing them through.
 */
using System;
using System.Data.SqlTypes;

namespace DalroNia.Utils
{
    /// <summary>
    /// 把数值限制在数据库类型允许的范围内
    /// </summary>
    public static class ValueHelper
    {
        /// <summary>
        /// 限制在SQL datetime的范围内（1753-01-01 至 9999-12-31）
        /// </summary>
        public static DateTime GetSafeSqlDateTime(DateTime date)
        {
            if (date < SqlDateTime.MinValue.Value)
                return SqlDateTime.MinValue.Value;
            if (date > SqlDateTime.MaxValue.Value)
                return SqlDateTime.MaxValue.Value;
            return date;
        }

        /// <summary>
        /// 限制在SQL int的范围内，并留出加减1的余地（常用于"取全部"的每页记录数）
        /// </summary>
        public static int GetSafeSqlInt(int i)
        {
            // Both limits sit one inside the int range, so int.MaxValue becomes 2147483646 and a
            // caller adding 1 cannot overflow.
            if (i >= GetSqlMaxInt())
                return GetSqlMaxInt();
            if (i <= int.MinValue + 1)
                return int.MinValue + 1;
            return i;
        }

        /// <summary>
        /// 可安全使用的最大SQL int值
        /// </summary>
        public static int GetSqlMaxInt()
        {
            return int.MaxValue - 1;
        }
    }
}
