/*
 * Instantiates a data provider from its config entry, choosing the constructor by parameter count
 * and filling it with the database owner and connection strings read from web.config.
 */
using System;
using System.Reflection;

using DalroNia.Common;

namespace DalroNia.Configuration
{
    /// <summary>
    /// 根据配置创建数据提供者实例
    /// </summary>
    public static class DataProviders
    {
        /// <summary>
        /// 创建数据提供者。构造函数为 (databaseOwner, connectionString) 或
        /// (databaseOwner, writableConnectionString, readOnlyConnectionString)
        /// </summary>
        public static object CreateInstance(Provider provider)
        {
            if (provider == null)
                throw new ArgumentNullException("provider");

            Type type = System.Type.GetType(provider.Type);
            if (type == null)
                throw new PRIBENIXException(ExceptionType.DataProviderSettings, string.Format("数据提供者 {0} 的类型 {1} 不存在", provider.Name, provider.Type));

            PRIBENIXConfig config = PRIBENIXConfig.Instance();
            // Defaults: owner "dbo", writable connection named "writableConnection", read-only one
            // named "readOnlyConnection"; a connection string not found in web.config is passed as
            // null.
            string databaseOwner = provider.Attributes["databaseOwner"] ?? "dbo";
            string writableConnectionString = config.GetConnectionString(provider.Attributes["connectionStringName"] ?? "writableConnection");
            string readOnlyConnectionString = config.GetConnectionString(provider.Attributes["readOnlyConnectionStringName"] ?? "readOnlyConnection");

            // The first public constructor with two or three parameters wins, in the order
            // reflection returns them, and parameter types are not checked; with neither, the
            // public parameterless constructor is used.
            foreach (ConstructorInfo constructor in type.GetConstructors())
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                if (parameters.Length == 2)
                    return constructor.Invoke(new object[] { databaseOwner, writableConnectionString });
                if (parameters.Length == 3)
                    return constructor.Invoke(new object[] { databaseOwner, writableConnectionString, readOnlyConnectionString });
            }
            return Activator.CreateInstance(type);
        }
    }
}
