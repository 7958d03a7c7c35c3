/*
 * Runs an install step. When the button is clicked, it builds a SQL Server connection string from
 * the form fields and can first create the database through a connection that names no database.
 * It then runs two SQL script files and an admin-creation procedure against the target database.
 * Scripts are split into batches on GO lines, and each batch is sent as one command. The same
 * connection object is opened and closed by each stage in turn, so each stage leaves it closed for
 * the next one. Finally the connection string is written into web.config and the browser is sent
 * to the success page.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Text;
using System.Xml;

namespace DalroNia.Web.Install
{
    public partial class Step3 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The handler is attached on every request, postbacks included, because event wiring
            // is not kept between requests; without it the click would not be handled.
            this .InstallNow.Click  += new EventHandler(InstallNow_Click);
            if (!IsPostBack)
            {                
                // On first view the form assumes the database already exists; state after that
                // comes from the posted radio buttons.
                this.DBCreated.Checked = true;
            }            
        }

        private void InstallNow_Click(object sender, EventArgs e)
        {
            // Create connection string and test connection
            string connectionStringFormat = "server={0};uid={1};pwd={2};Trusted_Connection=no;database={3}";
            // The fields are inserted as typed. This same string is later written into web.config,
            // so what is tested here is what the site will use.
            string connectionString = string.Format(connectionStringFormat,  DBServerIP.Text, DBOwner.Text, DBOwenerPassWord.Text, DBName.Text);
            // Constructing the connection only parses the string and does not open it, so a wrong
            // server or password shows up later, at the first Open.
            SqlConnection conn = GetSqlConnection(connectionString);
            if (conn == null)
            {
                this.Errors.Text = "创建连接失败";
                return;
            }

            // Create database if needed
            bool databaseExists = false;
            if (this.DBCreated.Checked)
            {
                databaseExists = true;
            }
            else
            {
                // For database creation, the connection string need to be connect to master database instead of specified database
                string createDBConnectionString = string.Format("server={0};uid={1};pwd={2};Trusted_Connection=no", DBServerIP.Text, DBOwner.Text, DBOwenerPassWord.Text);
                // The create statement must run while connected to the server's default database,
                // because the target database does not exist yet.
                SqlConnection createDBConnection = GetSqlConnection(createDBConnectionString);
                if (createDBConnection != null)
                {
                    // create database
                    string createClientDBScript = string.Format(" create database [{0}] ", DBName.Text.Replace("]", "]]"));
                    // Closing brackets are doubled so the name stays inside the bracket quoting,
                    // for example a]b becomes [a]]b].
                    SqlCommand createDBCommand = new System.Data.SqlClient.SqlCommand(createClientDBScript, createDBConnection);
                    try
                    {
                        createDBCommand.Connection.Open();
                        createDBCommand.ExecuteNonQuery(); // 创建数据库                        
                        createDBConnection.Close();
                        databaseExists = true;
                    }
                    catch
                    {
                        this.Errors.Text = "创建数据库失败";
                        databaseExists = false;
                        return;

                    }
                }
            }

            // Create database schema and data
            if (databaseExists)
            {
                if (conn != null)
                {
                    try
                    {
                        // create clienty database schema
                        ExecuteInFile(conn, Server.MapPath("~/Install/SqlScripts/01_Install DalroNia Schema.sql"));
                    }
                    catch
                    {
                        this.Errors.Text = "在文件：" + Server.MapPath("~/Install/SqlScripts/01_Install DalroNia Schema.sql") + " 中产生异常。";
                        return;
                    }
                    try
                    {
                        // create initial data
                        ExecuteInFile(conn, Server.MapPath("~/Install/SqlScripts/02_Install initial Data.sql"));
                    }
                    catch
                    {
                        this.Errors.Text = "在文件：" + Server.MapPath("~/Install/SqlScripts/02_Install initial Data.sql") + " 中产生异常。";
                        return;
                    }

                    // create site administrator
                    string createAdministratorScript = "exec pribenix_system_CreateAdminUser @UserName";
                    // The user name goes in as a parameter, not as text in the command.
                    SqlCommand createAdministratorCommand = new System.Data.SqlClient.SqlCommand(createAdministratorScript, conn);
                    createAdministratorCommand.Parameters.AddWithValue("@UserName", this.SiteAdminName.Text);
                    try
                    {
                        // ExecuteInFile closed this connection in its finally block, so it has to
                        // be opened again here.
                        createAdministratorCommand.Connection.Open();
                        createAdministratorCommand.ExecuteNonQuery();
                        conn.Close();
                    }
                    catch
                    {
                        this.Errors.Text = "创建管理员失败";
                        return;
                    }
                }
            }

            // set web.config file
            try
            {
                SetWebConfig(connectionString);                        
            }
            catch
            {
                this.Errors.Text = "数据库安装成功，修改web.config 失败";
                return;
            }
            this.Page.Response.Redirect("~/Install/Succeed.aspx");

        }
        /// <summary>
        /// Returns null only if the constructor rejects the string. No network contact happens
        /// here.
        /// </summary>
        private SqlConnection GetSqlConnection(string ConnectionString)
        {
            try
            {
                SqlConnection conn = new SqlConnection(ConnectionString);
                return conn;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Opens the connection and sends each GO-delimited batch as its own command, in file
        /// order. The first failing batch throws, and the batches before it stay applied. The
        /// reader and the connection are closed whether or not a batch fails.
        /// </summary>
        private void ExecuteInFile(SqlConnection sqlCon, string pathToScriptFile)
        {
            string line = "";
            StreamReader SqlFile = null;
            if (!System.IO.File.Exists(pathToScriptFile))
            {
                throw new Exception("文件" + pathToScriptFile + " 未找到!");
            }
            Stream stream = System.IO.File.OpenRead(pathToScriptFile);
            SqlFile = new StreamReader(stream);

            SqlCommand command = new SqlCommand();
            try
            {
                sqlCon.Open();
                command.Connection = sqlCon;
                command.CommandType = CommandType.Text;

                // A null return marks the end of the file. Any text left after the last GO is
                // still returned and executed.
                while ((line = ReadNextFromStream(SqlFile)) != null)
                {
                    command.CommandText = line;
                    command.ExecuteNonQuery();
                }
                // End 循环读取SQL文件的一行
            }
            finally
            {
                SqlFile.Close();
                sqlCon.Close();
            }
        }
        /// <summary>
        /// Collects lines up to the next GO line or the end of the file, with each line ended by
        /// CRLF. For example, lines CREATE TABLE T, GO, INSERT T give CREATE TABLE T on the first
        /// call, INSERT T on the second, and null on the third.
        /// </summary>
        private string ReadNextFromStream(StreamReader reader)
        {
            StringBuilder sb = new StringBuilder();
            while (true)
            {
                string line = reader.ReadLine();
                if (line == null)
                {
                    if (sb.Length > 0)
                    {
                        return sb.ToString();
                    }
                    else
                    {
                        return null;
                    }
                }

                // Only a line holding just GO counts as a separator, in any case and with trailing
                // spaces allowed. Leading spaces or other text on the line keep it as part of the
                // batch.
                if (line.TrimEnd().ToUpper() == "GO")
                {
                    break;
                }

                sb.AppendFormat("{0}\r\n", line);
            }

            return sb.ToString();
        }
        /// <summary>
        /// Sets connectionString on every add element named SiteSqlServer under the first
        /// connectionStrings element found, and throws if there is none. If that element has no
        /// child nodes, the file is neither changed nor saved.
        /// </summary>
        private void SetWebConfig(string ConnectionString)
        {
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(Server.MapPath("~/web.config "));
            if (!fileInfo .Exists )
            {
                throw new Exception(string.Format("文件 : {0} 不存在", Server.MapPath("~/web.config")));
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(fileInfo.FullName);
            bool hasConfig = false;

            // Set Connection string
            XmlNode connectionStringsNode = doc.SelectSingleNode("//connectionStrings");
            if (connectionStringsNode.HasChildNodes)
            {
                for (int i = 0; i < connectionStringsNode.ChildNodes.Count; i++)
                {
                    XmlNode  node = connectionStringsNode.ChildNodes[i];

                    if (node.Name == "add")
                    {
                        if (node.Attributes.GetNamedItem("name").Value == "SiteSqlServer")
                        {
                            node.Attributes.GetNamedItem("connectionString").Value = ConnectionString;
                            hasConfig = true;
                        }
                    }
                }
                if (!hasConfig)
                {
                    throw new Exception("修改 web.config 时出错");
                }

                // The file is saved only after at least one matching entry was updated.
                doc.Save(fileInfo.FullName);
            }
        }
    }
}
