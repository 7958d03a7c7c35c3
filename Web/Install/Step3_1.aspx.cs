/*
 * Runs the database part of the web installer when the next-step button is clicked. It first
 * creates the database through a login that names no database, if the form asks for it. It then
 * checks that the named database can be opened, writes the two connection strings into web.config,
 * runs the schema script and redirects to the admin-creation page. Both connection strings are
 * built from the same four text boxes. The script runner opens its own connection and splits the
 * file into batches on lines reading GO. Any failure stops the sequence and leaves a message in
 * the Errors label.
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
using System.Xml;
using System.IO;

namespace DalroNia.Web.Install
{
    using File = System.IO.File;
    public partial class Step3_1 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The handler is attached on every load, postbacks included, so the button's click
            // event is raised during the request that posted it.
            nextStep.Click += new EventHandler(nextStep_Click);
        }

        void nextStep_Click(object sender, EventArgs e)
        {
            if (createNewDataBase.Checked)
            {
                // No database is named, so the login connects to its default database, from which
                // CREATE DATABASE can be issued.
                string masterConnectionString = string.Format("server={0};uid={1};pwd={2};Trusted_Connection=no", DBServerIP.Text, DBOwner.Text, DBOwenerPassWord.Text);
                SqlConnection masterConnection = this.GetSqlConnection(masterConnectionString);
                if (masterConnection != null)
                {
                    // Doubling each closing bracket keeps the whole name inside the bracketed
                    // identifier; for example a]b becomes [a]]b].
                    string sqlScripts = string.Format(" create database [{0}] ", DBName.Text.Replace("]", "]]"));
                    SqlCommand sqlCommand = new SqlCommand(sqlScripts, masterConnection);
                    try
                    {
                        sqlCommand.Connection.Open();
                        sqlCommand.ExecuteNonQuery();
                        masterConnection.Close();
                    }
                    catch (Exception ex)
                    {
                        Errors.Text = ex.Message;
                        return;
                    }
                }
            }

            // Unlike the master string, this one names the target database, so opening it below
            // confirms the database exists and the login can reach it.
            string writableConnection = string.Format("server={0};uid={1};pwd={2};Trusted_Connection=no;database={3}",
                DBServerIP.Text, DBOwner.Text, DBOwenerPassWord.Text, DBName.Text);
            string readOnlyConnection = string.Format("server={0};uid={1};pwd={2};Trusted_Connection=no;database={3}", DBServerIP.Text, DBOwner.Text, DBOwenerPassWord.Text, DBName.Text);

            // GetSqlConnection returns null when the string cannot be parsed, which is reported as
            // a connection failure.
            SqlConnection dbConnection = GetSqlConnection(writableConnection);

            if (dbConnection == null)
            {
                Errors.Text = "创建连接失败";
                return;
            }
            else
            {
                // Open and close only probe the connection; nothing is executed here.
                try
                { dbConnection.Open(); }
                catch (Exception ex)
                {
                    Errors.Text = ex.Message;
                    return;
                }
                dbConnection.Close();
            }

            // 修改WebConfig
            try
            {
                // web.config is written before the schema runs, so a later schema failure leaves
                // the new connection strings in place.
                SetWebConfig(writableConnection, readOnlyConnection);
            }
            catch
            {
                Errors.Text = "数据库安装成功，修改web.config 失败";
                return;
            }

            // 执行数据库创建脚本
            
            SqlConnection sb_dbConnection = GetSqlConnection(writableConnection);

            if (sb_dbConnection == null)
            {
                Errors.Text = "数据库创建成功，连接数据库失败！";
            }
            else
            {
                try
                {
                    sb_dbConnection.Open();
                }
                catch (Exception ex)
                {
                    Errors.Text = ex.Message;
                    return;
                }
                // The connection is closed again because ExecuteInFile opens it itself, and
                // opening an already open SqlConnection throws.
                sb_dbConnection.Close();

                try
                {
                    this.ExecuteInFile(sb_dbConnection, Server.MapPath("~/Install/SqlScripts/01_Install DalroNia Schema.sql"));
                }
                catch (Exception)
                {
                    // The exception itself is discarded; only the script path is reported.
                    Errors.Text = "在文件：" + Server.MapPath("~/Install/SqlScripts/01_Install DalroNia Schema.sql") + " 中产生异常。";
                    return;
                }

                //  转到创建管理员界面
                connectionStringText.Text = writableConnection;
                // The next page reads the connection string back from configuration, so it depends
                // on SetWebConfig having saved it.
                Response.Redirect("~/Install/Step3_2_1.aspx");
            }
           
        }


        /// <summary>
        /// The SqlConnection constructor throws on a malformed string, such as an unknown keyword;
        /// that case becomes null for the callers to check.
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
        /// 修改WebConfig
        /// </summary>
        /// <param name="writableConnection"></param>
        /// <param name="readOnlyConnection"></param>
        private void SetWebConfig(string writableConnection, string readOnlyConnection)
        {
            // Rewrites the connectionString attribute of the add entries named writableConnection
            // and readOnlyConnection under connectionStrings, then saves the file in place; throws
            // if web.config is missing or no add element is found.
            FileInfo info = new FileInfo(Server.MapPath("~/web.config"));
            if (!info.Exists)
                throw new Exception(string.Format("文件 : {0} 不存在", Server.MapPath("~/web.config")));

            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(info.FullName);

            bool changed = false;
            
            XmlNode xn = xdoc.SelectSingleNode("//connectionStrings");
            if (xn.HasChildNodes)
            {
                for (int i = 0; i < xn.ChildNodes.Count; i++)
                {
                    XmlNode node = xn.ChildNodes[i];
                    if (node.Name == "add")
                    {
                        try
                        {
                            // An add element without a name or connectionString attribute throws
                            // here, and the catch treats it like any other visited add element.
                            if (node.Attributes.GetNamedItem("name").Value == "writableConnection")
                            {
                                node.Attributes.GetNamedItem("connectionString").Value = writableConnection;
                            }
                            else if (node.Attributes.GetNamedItem("name").Value == "readOnlyConnection")
                            {
                                node.Attributes.GetNamedItem("connectionString").Value = readOnlyConnection;
                            }
                            // changed records only that an add element was visited, not that a
                            // name matched.
                            changed = true;
                        }
                        catch (Exception)
                        {
                            changed = true;
                        }
                    }
                }
                if (!changed)
                {
                    throw new Exception("修改 web.config 时出错");
                }
                // Saving happens only when connectionStrings has children; otherwise the file is
                // left untouched and no error is raised.
                xdoc.Save(info.FullName);
            }
        }
        
        /// <summary>
        /// Opens the connection, runs the file batch by batch on one command and closes it; an
        /// error from any batch propagates to the caller, and batches already run stay applied
        /// because no transaction is used.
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
            sqlCon.Open();
            sc.Connection = sqlCon;
            sc.CommandType = CommandType.Text;
            // A null batch marks the end of the file.
            while (null != (inputScript = ReadNextFromStream(reader)))
            {
                sc.CommandText = inputScript;
                sc.ExecuteNonQuery();
            }
            reader.Close();
            sqlCon.Close();
        }

        /// <summary>
        /// Returns the lines before the next GO line, each ending in CRLF, without the GO itself;
        /// at end of file it returns the pending text, or null if there is none.
        /// </summary>
        private string ReadNextFromStream(StreamReader reader)
        {
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                // TrimEnd with an empty array trims trailing white space, so "go  " counts as a
                // separator but "  GO" or "GO -- end" do not.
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
            // Reached only through a GO line; two GO lines in a row give an empty string here, not
            // null, so reading goes on.
            return sb.ToString();
        }
        /// <summary>
        /// Shows the owner password in plain text while the sending checkbox is ticked and masks it
        /// otherwise.
        /// </summary>
        protected void isExpressly_CheckedChanged(object sender, EventArgs e)
        {
            if (((CheckBox)sender).Checked)
                DBOwenerPassWord.TextMode = TextBoxMode.SingleLine;
            else
                DBOwenerPassWord.TextMode = TextBoxMode.Password;
        }
    }
}
