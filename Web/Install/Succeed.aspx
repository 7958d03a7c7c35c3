<%@ Page Language="C#" AutoEventWireup="true" Inherits="DalroNia.Web.Install.Succeed" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>PRIBENIX 3.2 安装向导 - 完成</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>安装成功</h1>
        <p>PRIBENIX 3.2 已安装完成。</p>
        <p><asp:LinkButton ID="ViewSite" runat="server" Text="访问站点" /></p>
    </form>
</body>
</html>
