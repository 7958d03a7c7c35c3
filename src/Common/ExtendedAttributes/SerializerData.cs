using System;

namespace DalroNia.Common
{
    /// <summary>
    /// 扩展属性序列化后的数据：属性名串（名称:S:起始位置:长度:）及属性值串，对应数据库的 PropertyNames、PropertyValues 列
    /// </summary>
    [Serializable]
    public class SerializerData
    {
        /// <summary>
        /// 属性名串
        /// </summary>
        public string Keys { get; set; }

        /// <summary>
        /// 属性值串
        /// </summary>
        public string Values { get; set; }
    }
}
