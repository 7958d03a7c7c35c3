/*
 * Finishes the installer by reading the writable connection string back from configuration and
 * running the initial-data script against it. It then calls a stored procedure to create the site
 * administrator named in the form and redirects to the success page. The script runner opens and
 * closes the shared connection itself, so the caller opens it again for the stored procedure.
 * Failures are shown in the Errors label.
 */
using System;
using System.Text;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using DalroNia.Utils;

namespace DalroNia.Web.Install
{
    using File = System.IO.File;
    public partial class Step3_2_1 : System.Web.UI.Page
    {
        private string connectionString = string.Empty;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Read on every load, so the value is whatever the writableConnection entry in
            // web.config holds, as written by the previous step.
            connectionString = DalroNia.Configuration.PRIBENIXConfig.Instance().GetConnectionString("writableConnection");
            InstallNow.Click += new EventHandler(InstallNow_Click);
        }

        void InstallNow_Click(object sender, EventArgs e)
        {
            SqlConnection dbconnection = this.GetSqlConnection(connectionString);
            if (dbconnection == null)
            {
                Errors.Text = "创建连接失败";
                return;
            }
            else
            {
                // Open and close only probe the connection string before any script runs.
                try
                {
                    dbconnection.Open();
                }
                catch (Exception)
                {
                    Errors.Text = "创建连接失败！连接字符串有误";
                    return;
                }
                // Closed so that ExecuteInFile can open the same connection object again.
                dbconnection.Close();
                try
                {
                    this.ExecuteInFile(dbconnection, Server.MapPath("~/Install/SqlScripts/02_Install initial Data.sql"));
                }
                catch
                {
                    Errors.Text = "在文件：" + Server.MapPath("~/Install/SqlScripts/02_Install initial Data.sql") + " 中产生异常。";
                    return;
                }

                string sqlCommand = "exec pribenix_system_CreateAdminUser @adminName";
                SqlCommand sqlCommand2 = new SqlCommand(sqlCommand, dbconnection);
                // The admin name goes in as a parameter, not as part of the SQL text.
                sqlCommand2.Parameters.AddWithValue("@adminName", SiteAdminName.Text);
                try
                {
                    // ExecuteInFile has closed the connection by this point, so it can be reopened
                    // here.
                    sqlCommand2.Connection.Open();
                    sqlCommand2.ExecuteNonQuery();
                    dbconnection.Close();
                }
                catch
                {
                    Errors.Text = "创建管理员失败";
                    return;
                } 
                
                Response.Redirect("~/Install/Succeed.aspx");
            }
        }

        /// <summary>
        /// The constructor throws on a malformed string; that case becomes null for the caller to
        /// check.
        /// </summary>
        private SqlConnection GetSqlConnection(string ConnectionString)
        {
            try
            {
                return new SqlConnection(ConnectionString);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// If the open fails, this only sets Errors and returns normally, so the caller goes on to
        /// the admin call; a failing batch writes its message to the response, closes the reader
        /// and connection, and rethrows.
        /// </summary>
        private void ExecuteInFile(SqlConnection sqlCon, string pathToScriptFile)
        {
            string inputScript = "";
            StreamReader reader = null;

            // 读取脚本
            if (!File.Exists(pathToScriptFile))
            { throw new Exception("文件" + pathToScriptFile + " 未找到!"); }

            Stream strm = File.OpenRead(pathToScriptFile);
            reader = new StreamReader(strm);

            // 执行SQL
            SqlCommand sc = new SqlCommand();
            
            try
            {
                sqlCon.Open();
            }
            catch { Errors.Text = "连接打开失败，请检查连接字符串是否正确。"; return; }

            sc.Connection = sqlCon;
            sc.CommandType = CommandType.Text;
            while (null != (inputScript = ReadNextFromStream(reader)))
            {
                sc.CommandText = inputScript;
                try
                {
                    sc.ExecuteNonQuery();
                }
                catch(Exception exp) 
                {
                    Response.Write( exp.Message); 
                    reader.Close();
                    sqlCon.Close();
                    throw;
                }
            }
            reader.Close();
            sqlCon.Close();
        }

        /// <summary>
        /// Returns the lines before the next GO line, each ending in CRLF; it returns null only at
        /// end of file with no pending text.
        /// </summary>
        private string ReadNextFromStream(StreamReader reader)
        {
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                string line = reader.ReadLine();
                if (line == null)
                {
                    if (sb.Length > 0) return sb.ToString();
                    else return null;
                }
                else if (line.TrimEnd(new char[] { }).ToUpper() == "GO")
                    break;
                else
                    // 去除换行
                    sb.AppendFormat("{0}\r\n", line);
            }
            return sb.ToString();
        }
    }
}
