// Replacement for CookComputing.XmlRpc (XML-RPC.NET, not served as a package): only the members that
// the MetaWeblog handler (011 DalroNia.Blog.Handlers.MetaWeblog) and its API structs use.
using System;

namespace CookComputing.XmlRpc
{
    /// <summary>
    /// 以 XML-RPC fault 返回给客户端的异常
    /// </summary>
    public class XmlRpcFaultException : ApplicationException
    {
        public XmlRpcFaultException(int theCode, string theString)
            : base("Server returned a fault exception: [" + theCode + "] " + theString)
        {
            FaultCode = theCode;
            FaultString = theString;
        }

        public int FaultCode { get; private set; }

        public string FaultString { get; private set; }
    }
}
