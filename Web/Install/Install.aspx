<%@ Page Language="C#" AutoEventWireup="true" Inherits="DalroNia.Web.Install.Install" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>PRIBENIX 3.2 安装向导</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>PRIBENIX 3.2 安装向导</h1>
        <p>欢迎使用 PRIBENIX 社区平台。安装向导将检测运行环境、创建数据库并创建站点管理员。</p>
        <p><asp:LinkButton ID="NextStep" runat="server" Text="下一步" /></p>
    </form>
</body>
</html>
