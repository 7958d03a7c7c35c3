<%@ Page Language="C#" AutoEventWireup="true" Inherits="DalroNia.Web.Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>登录</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>登录</h1>
        <p class="error"><asp:Literal ID="Message" runat="server" /></p>
        <p>用户名：<asp:TextBox ID="UserName" runat="server" /></p>
        <p>密码：<asp:TextBox ID="Password" runat="server" TextMode="Password" /></p>
        <p><asp:CheckBox ID="RememberMe" runat="server" Text="下次自动登录" /></p>
        <p><asp:Button ID="LoginButton" runat="server" Text="登录" /> <a href="Register.aspx">注册</a></p>
    </form>
</body>
</html>
