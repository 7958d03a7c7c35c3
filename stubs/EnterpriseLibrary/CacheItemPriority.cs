// Replacement for Microsoft.Practices.EnterpriseLibrary.Caching (not served by NuGet here): the one
// enum that the project's code names, written for this project. PRIBENIXCacheManager maps it onto
// ASP.NET's own cache priorities.
namespace Microsoft.Practices.EnterpriseLibrary.Caching
{
    /// <summary>
    /// Priority of a cached item.
    /// </summary>
    public enum CacheItemPriority
    {
        None = 0,
        Low = 1,
        Normal = 2,
        High = 3,
        NotRemovable = 4
    }
}
