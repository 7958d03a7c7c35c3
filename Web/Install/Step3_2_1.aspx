<%@ Page Language="C#" AutoEventWireup="true" Inherits="DalroNia.Web.Install.Step3_2_1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>PRIBENIX 3.2 安装向导 - 站点管理员</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>初始数据与站点管理员</h1>
        <p>管理员用户名：<asp:TextBox ID="SiteAdminName" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredSiteAdminName" runat="server" ControlToValidate="SiteAdminName" ErrorMessage="请输入管理员用户名" /></p>
        <p class="error"><asp:Literal ID="Errors" runat="server" /></p>
        <p><asp:LinkButton ID="InstallNow" runat="server" Text="立即安装" /></p>
    </form>
</body>
</html>
