/*
 * Exception that carries an ExceptionType along with its message; each constructor sets the type
 * once, and the read-only field never changes afterwards.
 */
using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 平台异常：请求中抛出时由 GlobalEventManager 引发 PRIBENIXException 事件，ExceptionModule 转到错误页
    /// </summary>
    [Serializable]
    public class PRIBENIXException : Exception
    {
        private readonly ExceptionType exceptionType;

        /// <summary>
        /// Passes an empty string as the message.
        /// </summary>
        public PRIBENIXException(ExceptionType exceptionType)
            : this(exceptionType, string.Empty)
        {
        }

        public PRIBENIXException(ExceptionType exceptionType, string message)
            : base(message)
        {
            this.exceptionType = exceptionType;
        }

        public PRIBENIXException(ExceptionType exceptionType, string message, Exception innerException)
            : base(message, innerException)
        {
            this.exceptionType = exceptionType;
        }

        /// <summary>
        /// A message given without a type is classed as Custom.
        /// </summary>
        public PRIBENIXException(string message)
            : this(ExceptionType.Custom, message)
        {
        }

        /// <summary>
        /// 以 ExceptionTypes 中的名称创建，如 ExceptionTypes.Instance().AccessDenied()
        /// </summary>
        public PRIBENIXException(string exceptionTypeName, string message)
            : base(message)
        {
            ExceptionType type;
            // Enum.TryParse here is case-sensitive; a null or unknown name falls back to Custom,
            // while a numeric string such as "7" parses even if no member has that value.
            this.exceptionType = Enum.TryParse(exceptionTypeName, out type) ? type : ExceptionType.Custom;
        }

        /// <summary>
        /// 异常类型
        /// </summary>
        public ExceptionType ExceptionType
        {
            get { return exceptionType; }
        }
    }
}
