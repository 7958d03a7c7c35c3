/*
 * Reads and writes the single stored SiteSettings record as XML through two stored procedures.
 * GetSiteSettings loads once and keeps the result in a static field for shared read-only use.
 * GetSiteSettingsForAdmin loads a fresh instance every time, so edits never touch the cached one.
 * Save serializes and writes the settings, then clears the cache so the next GetSiteSettings
 * reloads from the database.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml.Serialization;

using DalroNia.Configuration;

namespace DalroNia.Common
{
    /// <summary>
    /// 站点设置的读取与保存（表 pribenix_SiteSettings 中的一行XML）
    /// </summary>
    public static class SiteSettingsManager
    {
        /// <summary>
        /// Created once and reused by every Save and Load. Building an XmlSerializer for a type is
        /// costly.
        /// </summary>
        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(SiteSettings));
        /// <summary>
        /// Null until the first GetSiteSettings call, and again after each Save.
        /// </summary>
        private static SiteSettings cachedSettings = null;

        /// <summary>
        /// 站点设置（缓存，只读使用）
        /// </summary>
        public static SiteSettings GetSiteSettings()
        {
            // The field is copied into a local so that a Save clearing it between the check and
            // the return cannot make this method return null. Concurrent first calls may each run
            // Load, and the last one to assign wins.
            SiteSettings settings = cachedSettings;
            if (settings == null)
            {
                settings = Load();
                cachedSettings = settings;
            }
            return settings;
        }

        /// <summary>
        /// 供管理员修改的站点设置（新读取的副本）
        /// </summary>
        public static SiteSettings GetSiteSettingsForAdmin()
        {
            return Load();
        }

        /// <summary>
        /// 保存站点设置
        /// </summary>
        public static void Save(SiteSettings settings)
        {
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, settings);
            using (SqlConnection connection = new SqlConnection(ConnectionString))
            {
                SqlCommand command = new SqlCommand("dbo.pribenix_SiteSettings_Save", connection);
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add("@SettingsXML", SqlDbType.NText).Value = writer.ToString();
                connection.Open();
                command.ExecuteNonQuery();
            }
            // This runs only after ExecuteNonQuery succeeds. If the write throws, the old cached
            // settings stay in use.
            cachedSettings = null;
        }

        private static SiteSettings Load()
        {
            string connectionString = ConnectionString;
            // With no connection string configured, defaults are returned. GetSiteSettings will
            // then cache them.
            if (string.IsNullOrEmpty(connectionString))
                return new SiteSettings();

            using (SqlConnection connection = new SqlConnection(connectionString))
            {
                SqlCommand command = new SqlCommand("dbo.pribenix_SiteSettings_Get", connection);
                command.CommandType = CommandType.StoredProcedure;
                connection.Open();
                // ExecuteScalar gives the first column of the first row. The as-cast turns both
                // DBNull and a missing row into null, and both fall back to defaults.
                string xml = command.ExecuteScalar() as string;
                if (string.IsNullOrEmpty(xml))
                    return new SiteSettings();
                return (SiteSettings)serializer.Deserialize(new StringReader(xml));
            }
        }

        private static string ConnectionString
        {
            // The "writableConnection" string serves both reading and saving.
            get { return PRIBENIXConfig.Instance().GetConnectionString("writableConnection"); }
        }
    }
}
