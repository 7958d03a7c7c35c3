// Replacement for CookComputing.XmlRpc (XML-RPC.NET, not served as a package): the attributes the
// MetaWeblog handler and its API structs use.
using System;

namespace CookComputing.XmlRpc
{
    /// <summary>
    /// 结构体缺少成员时的处理方式
    /// </summary>
    public enum MappingAction
    {
        Ignore,
        Error
    }

    /// <summary>
    /// 把接口或类上的方法映射为 XML-RPC 方法名（如 metaWeblog.newPost）
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class XmlRpcMethodAttribute : Attribute
    {
        public XmlRpcMethodAttribute()
        {
        }

        public XmlRpcMethodAttribute(string method)
        {
            Method = method;
        }

        public string Method { get; set; }
    }

    /// <summary>
    /// 参数说明
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public class XmlRpcParameterAttribute : Attribute
    {
        public string Description { get; set; }
    }

    /// <summary>
    /// 结构体的成员在 XML-RPC struct 中缺失时的处理方式（Ignore：保留默认值，输出时略去 null 成员）
    /// </summary>
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
    public class XmlRpcMissingMappingAttribute : Attribute
    {
        public XmlRpcMissingMappingAttribute(MappingAction action)
        {
            Action = action;
        }

        public MappingAction Action { get; private set; }
    }
}
