<%@ Page Language="C#" AutoEventWireup="true" Inherits="DalroNia.Web.Register" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>注册</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>注册</h1>
        <p class="error"><asp:Literal ID="Message" runat="server" /></p>
        <p>用户名：<asp:TextBox ID="UserName" runat="server" /></p>
        <p>密码：<asp:TextBox ID="Password" runat="server" TextMode="Password" /></p>
        <p>确认密码：<asp:TextBox ID="ConfirmPassword" runat="server" TextMode="Password" /></p>
        <p>邮箱：<asp:TextBox ID="Email" runat="server" /></p>
        <p><asp:Button ID="RegisterButton" runat="server" Text="注册" /> <a href="login.aspx">登录</a></p>
    </form>
</body>
</html>
