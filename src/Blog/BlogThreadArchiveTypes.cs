/*
 * Lists the granularities, year, month or day, by which blog posts are archived.
 */
namespace DalroNia.Blog
{
    /// <summary>
    /// 日志归档方式
    /// </summary>
    public enum BlogThreadArchiveTypes
    {
        Year,
        Month,
        Day
    }
}
