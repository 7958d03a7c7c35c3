/*
 * Two-value enum in which 0 marks a blog inactive and 1 marks it active.
 */
namespace DalroNia.Blog
{
    /// <summary>
    /// 博客是否启用
    /// </summary>
    public enum BlogActiveStatus
    {
        NotActive = 0,
        IsActive = 1
    }
}
