// Replacement for CookComputing.XmlRpc (XML-RPC.NET, not served as a package): XmlRpcService as an
// IHttpHandler. It parses the <methodCall>, dispatches to the method marked [XmlRpcMethod] (on the
// class or its interfaces; else the method whose name follows the last '.'), converts the params to the
// method's parameter types, and writes the <methodResponse> with the return value or a <fault>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Xml;

namespace CookComputing.XmlRpc
{
    /// <summary>
    /// XML-RPC 服务（HTTP 处理程序）
    /// </summary>
    public abstract class XmlRpcService : IHttpHandler
    {
        private const string DateFormat = "yyyyMMdd'T'HH':'mm':'ss";

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/xml";
            // XML-RPC.NET answers an HTTP GET with a documentation page it builds for the service.
            // This handler answers GET and every other method except POST with status 405 and a
            // one-line text message.
            if (!string.Equals(context.Request.HttpMethod, "POST", StringComparison.OrdinalIgnoreCase))
            {
                context.Response.StatusCode = 405;
                context.Response.Write("XML-RPC service: POST a methodCall.");
                return;
            }
            string response;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(context.Request.InputStream);
                XmlNode nameNode = doc.SelectSingleNode("/methodCall/methodName");
                if (nameNode == null)
                    throw new XmlRpcFaultException(-32600, "methodName missing");
                string methodName = nameNode.InnerText.Trim();
                MethodInfo method = FindMethod(methodName);
                if (method == null)
                    throw new XmlRpcFaultException(-32601, "unsupported method: " + methodName);
                ParameterInfo[] parameters = method.GetParameters();
                XmlNodeList valueNodes = doc.SelectNodes("/methodCall/params/param/value");
                if (valueNodes.Count != parameters.Length)
                    throw new XmlRpcFaultException(-32602, string.Format("{0} takes {1} parameters, {2} given", methodName, parameters.Length, valueNodes.Count));
                object[] args = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                    args[i] = ParseValue((XmlElement)valueNodes[i], parameters[i].ParameterType);
                object result;
                try
                {
                    result = method.Invoke(this, args);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
                StringBuilder sb = new StringBuilder("<?xml version=\"1.0\"?><methodResponse><params><param>");
                WriteValue(sb, result);
                sb.Append("</param></params></methodResponse>");
                response = sb.ToString();
            }
            catch (XmlRpcFaultException fault)
            {
                response = FaultResponse(fault.FaultCode, fault.FaultString);
            }
            catch (Exception e)
            {
                response = FaultResponse(0, e.Message);
            }
            context.Response.Write(response);
        }

        #region Dispatch

        private MethodInfo FindMethod(string methodName)
        {
            Type type = GetType();
            List<Type> types = new List<Type>(type.GetInterfaces());
            types.Insert(0, type);
            foreach (Type t in types)
            {
                foreach (MethodInfo m in t.GetMethods())
                {
                    XmlRpcMethodAttribute attr = Attribute.GetCustomAttribute(m, typeof(XmlRpcMethodAttribute)) as XmlRpcMethodAttribute;
                    if (attr != null && string.Equals(attr.Method ?? m.Name, methodName, StringComparison.Ordinal))
                        return ImplementationOf(type, t, m);
                }
            }
            // XML-RPC.NET dispatches only to methods marked with XmlRpcMethod. This fallback also
            // reaches any public instance method named by the text after the last dot, so a call
            // to "blogger.getPost" reaches a method named getPost, and a name with no dot is used
            // whole.
            string shortName = methodName.Substring(methodName.LastIndexOf('.') + 1);
            return type.GetMethod(shortName, BindingFlags.Public | BindingFlags.Instance);
        }

        private static MethodInfo ImplementationOf(Type type, Type declaring, MethodInfo m)
        {
            if (!declaring.IsInterface)
                return m;
            InterfaceMapping map = type.GetInterfaceMap(declaring);
            for (int i = 0; i < map.InterfaceMethods.Length; i++)
            {
                if (map.InterfaceMethods[i] == m)
                    return map.TargetMethods[i];
            }
            return m;
        }

        #endregion

        #region Parse

        private static object ParseValue(XmlElement valueNode, Type target)
        {
            XmlElement typed = null;
            foreach (XmlNode child in valueNode.ChildNodes)
            {
                if (child is XmlElement)
                {
                    typed = (XmlElement)child;
                    break;
                }
            }
            string kind = typed == null ? "string" : typed.Name;
            string text = typed == null ? valueNode.InnerText : typed.InnerText;
            switch (kind)
            {
                case "nil":
                    return target.IsValueType ? Activator.CreateInstance(target) : null;
                case "struct":
                    return ParseStruct(typed, target);
                case "array":
                    return ParseArray(typed, target);
                case "base64":
                    return Convert.FromBase64String(text.Trim());
            }
            object value;
            switch (kind)
            {
                case "i4":
                case "int":
                    value = int.Parse(text.Trim(), CultureInfo.InvariantCulture);
                    break;
                case "boolean":
                    value = text.Trim() == "1" || string.Equals(text.Trim(), "true", StringComparison.OrdinalIgnoreCase);
                    break;
                case "double":
                    value = double.Parse(text.Trim(), CultureInfo.InvariantCulture);
                    break;
                case "dateTime.iso8601":
                    value = ParseDate(text.Trim());
                    break;
                default:
                    value = text;
                    break;
            }
            if (target == typeof(object) || target.IsInstanceOfType(value))
                return value;
            if (target == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            try
            {
                return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                throw new XmlRpcFaultException(-32602, string.Format("cannot map {0} value to {1}", kind, target.Name));
            }
        }

        private static DateTime ParseDate(string text)
        {
            string[] formats = { DateFormat, "yyyy-MM-dd'T'HH':'mm':'ss", "yyyyMMdd'T'HH':'mm':'ss'Z'", "yyyy-MM-dd'T'HH':'mm':'ss'Z'", "yyyyMMdd'T'HHmmss" };
            DateTime date;
            if (DateTime.TryParseExact(text, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return date;
            throw new XmlRpcFaultException(-32602, "invalid dateTime.iso8601: " + text);
        }

        private static object ParseArray(XmlElement arrayNode, Type target)
        {
            Type elementType = target.IsArray ? target.GetElementType() : typeof(object);
            XmlNodeList values = arrayNode.SelectNodes("data/value");
            Array array = Array.CreateInstance(elementType, values.Count);
            for (int i = 0; i < values.Count; i++)
                array.SetValue(ParseValue((XmlElement)values[i], elementType), i);
            return array;
        }

        private static object ParseStruct(XmlElement structNode, Type target)
        {
            Dictionary<string, XmlElement> members = new Dictionary<string, XmlElement>();
            foreach (XmlNode member in structNode.SelectNodes("member"))
            {
                XmlNode name = member.SelectSingleNode("name");
                XmlNode value = member.SelectSingleNode("value");
                if (name != null && value != null)
                    members[name.InnerText.Trim()] = (XmlElement)value;
            }
            if (target == typeof(object) || typeof(IDictionary).IsAssignableFrom(target))
            {
                Hashtable table = new Hashtable();
                foreach (KeyValuePair<string, XmlElement> pair in members)
                    table[pair.Key] = ParseValue(pair.Value, typeof(object));
                return table;
            }
            object result = Activator.CreateInstance(target);
            MappingAction action = MissingMapping(target);
            foreach (FieldInfo field in target.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                XmlElement value;
                if (members.TryGetValue(field.Name, out value))
                    field.SetValue(result, ParseValue(value, field.FieldType));
                else if (action == MappingAction.Error)
                    throw new XmlRpcFaultException(-32602, string.Format("struct member {0} missing", field.Name));
            }
            return result;
        }

        private static MappingAction MissingMapping(Type type)
        {
            XmlRpcMissingMappingAttribute attr = Attribute.GetCustomAttribute(type, typeof(XmlRpcMissingMappingAttribute)) as XmlRpcMissingMappingAttribute;
            return attr == null ? MappingAction.Error : attr.Action;
        }

        #endregion

        #region Write

        private static void WriteValue(StringBuilder sb, object value)
        {
            sb.Append("<value>");
            // By default XML-RPC.NET refuses to serialize a null return value, struct field or
            // array element. Here a null is written as the nil element instead of failing the
            // call.
            if (value == null)
                sb.Append("<nil/>");
            else if (value is string)
                sb.Append("<string>").Append(SecurityElementEscape((string)value)).Append("</string>");
            else if (value is int || value is short || value is byte)
                sb.Append("<i4>").Append(Convert.ToString(value, CultureInfo.InvariantCulture)).Append("</i4>");
            else if (value is bool)
                sb.Append("<boolean>").Append((bool)value ? "1" : "0").Append("</boolean>");
            else if (value is double || value is float || value is decimal)
                sb.Append("<double>").Append(Convert.ToString(value, CultureInfo.InvariantCulture)).Append("</double>");
            else if (value is DateTime)
                sb.Append("<dateTime.iso8601>").Append(((DateTime)value).ToString(DateFormat, CultureInfo.InvariantCulture)).Append("</dateTime.iso8601>");
            else if (value is byte[])
                sb.Append("<base64>").Append(Convert.ToBase64String((byte[])value)).Append("</base64>");
            else if (value is IDictionary)
            {
                sb.Append("<struct>");
                foreach (DictionaryEntry entry in (IDictionary)value)
                    WriteMember(sb, Convert.ToString(entry.Key), entry.Value);
                sb.Append("</struct>");
            }
            else if (value is IEnumerable)
            {
                sb.Append("<array><data>");
                foreach (object item in (IEnumerable)value)
                    WriteValue(sb, item);
                sb.Append("</data></array>");
            }
            else
            {
                sb.Append("<struct>");
                MappingAction action = MissingMapping(value.GetType());
                foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    object fieldValue = field.GetValue(value);
                    if (fieldValue == null && action == MappingAction.Ignore)
                        continue;
                    WriteMember(sb, field.Name, fieldValue);
                }
                sb.Append("</struct>");
            }
            sb.Append("</value>");
        }

        private static void WriteMember(StringBuilder sb, string name, object value)
        {
            sb.Append("<member><name>").Append(SecurityElementEscape(name)).Append("</name>");
            WriteValue(sb, value);
            sb.Append("</member>");
        }

        private static string FaultResponse(int code, string message)
        {
            StringBuilder sb = new StringBuilder("<?xml version=\"1.0\"?><methodResponse><fault><value><struct>");
            WriteMember(sb, "faultCode", code);
            WriteMember(sb, "faultString", message ?? string.Empty);
            sb.Append("</struct></value></fault></methodResponse>");
            return sb.ToString();
        }

        private static string SecurityElementEscape(string s)
        {
            return System.Security.SecurityElement.Escape(s);
        }

        #endregion
    }
}
