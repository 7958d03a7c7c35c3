namespace DalroNia.Common
{
    /// <summary>
    /// 日志记录器工厂
    /// </summary>
    public static class LoggerFactory
    {
        /// <summary>
        /// 获取平台的日志记录器
        /// </summary>
        public static Logger GetLogger()
        {
            return new Logger(log4net.LogManager.GetLogger("DalroNia"));
        }
    }
}
