/*
 * Builds a SerializerData from the current row of a data reader, using the PropertyNames and
 * PropertyValues columns; ExtendedAttributes.SetSerializerData turns it back into attributes.
 */
using System;
using System.Data;

namespace DalroNia.Common
{
    /// <summary>
    /// 各数据提供者共用的读取方法
    /// </summary>
    public static class CommonDataProvider
    {
        /// <summary>
        /// 从 PropertyNames、PropertyValues 两列读取扩展属性
        /// </summary>
        public static SerializerData PopulateSerializerDataFromIDataReader(IDataReader dr)
        {
            SerializerData data = new SerializerData();
            // A DBNull column becomes an empty string, so a row with no stored names restores to
            // no attributes at all.
            data.Keys = dr["PropertyNames"] == DBNull.Value ? string.Empty : Convert.ToString(dr["PropertyNames"]);
            data.Values = dr["PropertyValues"] == DBNull.Value ? string.Empty : Convert.ToString(dr["PropertyValues"]);
            return data;
        }
    }
}
