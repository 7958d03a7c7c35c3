/*
 * A business-layer entry for file sections that passes creation straight to the shared
 * FileDataProvider instance.
 */
namespace DalroNia.File
{
    /// <summary>
    /// 文件空间的业务逻辑
    /// </summary>
    public static class FileSections
    {
        /// <summary>
        /// 创建文件空间
        /// </summary>
        public static void Create(FileSection section)
        {
            FileDataProvider.Instance().CreateSection(section);
        }
    }
}
