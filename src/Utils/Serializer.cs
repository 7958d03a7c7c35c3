/*
 * Deserializes configuration XML into objects with XmlSerializer, taking the element's own name as
 * the root name so the markup need not be named after the target type. One overload reads an
 * XmlNode, and the other reads an XElement and returns a typed result. Both return null for null
 * input.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace DalroNia.Utils
{
    /// <summary>
    /// XML 序列化工具
    /// </summary>
    public static class Serializer
    {
        /// <summary>
        /// 把配置中的 XML 节点反序列化为指定类型的对象(以节点名作为根元素名); 节点为 null 时返回 null
        /// </summary>
        public static object ConvertToObject(XmlNode node, Type objectType)
        {
            if (node == null)
                return null;

            // The XmlRootAttribute overrides the type's default root name with this node's name.
            XmlSerializer serializer = new XmlSerializer(objectType, new XmlRootAttribute(node.Name));
            using (XmlNodeReader reader = new XmlNodeReader(node))
            {
                return serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// 把配置中的 XML 元素反序列化为指定类型的对象；元素为 null 时返回 null
        /// </summary>
        public static T ConvertToObject<T>(System.Xml.Linq.XElement element) where T : class
        {
            if (element == null)
                return null;

            // Only the element's local name is passed as the root name.
            XmlSerializer serializer = new XmlSerializer(typeof(T), new XmlRootAttribute(element.Name.LocalName));
            using (XmlReader reader = element.CreateReader())
            {
                // The as cast returns null instead of throwing if the result is not a T; malformed
                // XML still makes Deserialize throw InvalidOperationException.
                return serializer.Deserialize(reader) as T;
            }
        }
    }
}
