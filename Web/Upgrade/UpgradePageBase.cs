/*
 * Base page for upgrade pages: it supplies connections built from configuration on first use, and
 * a helper that runs a SQL script file split on GO lines. Each connection is created at most once
 * per page object and cached in its field.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using log4net;
using System.Data.SqlClient;
 
namespace DalroNia.Web.upgrade
{
    using File = System.IO.File;
    public class UpgradePageBase : System.Web.UI.Page
    {
        /// <summary>
        /// Reads the whole file as UTF-8, splits it, and runs each non-empty piece on sqlCon, which
        /// must be closed on entry because it is opened here; when a batch fails, the connection is
        /// closed and the exception rethrown.
        /// </summary>
        protected void ExecuteInFile(SqlConnection sqlCon, string pathToScriptFile)
        {
            string inputScript = string.Empty;
            StreamReader reader = null;
            
            // 读取脚本
            if (!File.Exists(pathToScriptFile))
            { throw new System.Exception("文件" + pathToScriptFile + " 未找到!"); }

            Stream strm = File.OpenRead(pathToScriptFile);

            reader = new StreamReader(strm, System.Text.Encoding.UTF8);
            inputScript = reader.ReadToEnd();
            reader.Close();
            reader.Dispose();
            
            // 执行SQL
            SqlCommand sc = new SqlCommand(inputScript, sqlCon);
            sc.CommandType = CommandType.Text;

            // 通过Go分割脚本文
            ArrayList list = new ArrayList();
            // Multiline makes ^ and $ match at each line, so a line holding only GO, in any case
            // and with surrounding whitespace, becomes a split point, and the trailing \s* also
            // takes a CR before the LF. ExplicitCapture keeps the unnamed groups uncaptured, which
            // stops Split from inserting them into the result.
            Regex r = new Regex("^(\\s*)GO(\\s*)$",
             RegexOptions.Multiline | RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.ExplicitCapture);

            string[] sqlScripts = r.Split(inputScript);
            
            // 按分隔出来的脚本 重新生成数据库

            sqlCon.Open();
            foreach (string script in sqlScripts)
            {
                if (!string.IsNullOrEmpty(script))
                {
                    sc.CommandText = script;
                    try
                    {
                        sc.ExecuteNonQuery();
                    }
                    catch {
                        sqlCon.Close();
                        throw;
                    }
                    
                }
            }
            sqlCon.Close();
        }

        private SqlConnection writableConnection = null;
        /// <summary>
        /// Built on first use from the writableConnection setting; an empty setting or a rejected
        /// string leaves the field null, so the next access tries again and callers may get null.
        /// </summary>
        public SqlConnection WritableConnection
        {
            get 
            {
                if (writableConnection == null)
                {
                    string resultString = string.Empty;
                    resultString = DalroNia.Configuration.PRIBENIXConfig.Instance().GetConnectionString("writableConnection");
                    if (!string.IsNullOrEmpty(resultString))
                    {
                        try
                        {
                            writableConnection = new SqlConnection(resultString);
                        }
                        catch { }
                    }
                }
                return writableConnection;
            }
        }


        private SqlConnection readOnlyConnection = null;
        public SqlConnection ReadOnlyConnection
        {
            get
            {
                if (readOnlyConnection == null)
                {
                    string resultString = string.Empty;
                    // Unlike WritableConnection, this reads the setting straight from
                    // ConfigurationManager.
                    resultString = System.Configuration.ConfigurationManager.ConnectionStrings["readOnlyConnection"].ConnectionString;

                    try{ readOnlyConnection = new SqlConnection(resultString); }
                    catch { }
                }
                return readOnlyConnection;
            }
        }
    }
}
