/*
 * Wraps a log4net logger behind an internal constructor, so only code in this assembly creates
 * instances.
 */
using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 日志记录器（写入 log4net）
    /// </summary>
    public class Logger
    {
        private readonly log4net.ILog log;

        internal Logger(log4net.ILog log)
        {
            this.log = log;
        }

        /// <summary>
        /// 记录错误
        /// </summary>
        public void Error(string message, Exception exception)
        {
            // Passes the message and the exception through unchanged.
            log.Error(message, exception);
        }
    }
}
