namespace DalroNia.Common
{
    /// <summary>
    /// 获取日志记录器
    /// </summary>
    public static class LoggerFactory
    {
        /// <summary>
        /// 平台的日志记录器
        /// </summary>
        public static Logger GetLogger()
        {
            // Each call returns a new wrapper around the log4net logger named "DalroNia", so that
            // name's configuration applies.
            return new Logger(log4net.LogManager.GetLogger("DalroNia"));
        }
    }
}
