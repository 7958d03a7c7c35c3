<%@ Page Language="C#" AutoEventWireup="true" Inherits="DalroNia.Web.Install.Step3_1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>PRIBENIX 3.2 安装向导 - 数据库</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>数据库设置</h1>
        <p>数据库服务器：<asp:TextBox ID="DBServerIP" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredDBServerIP" runat="server" ControlToValidate="DBServerIP" ErrorMessage="请输入数据库服务器" /></p>
        <p>数据库名称：<asp:TextBox ID="DBName" runat="server" />
            <asp:CheckBox ID="createNewDataBase" runat="server" Text="创建新数据库" />
            <asp:RequiredFieldValidator ID="RequiredDBName" runat="server" ControlToValidate="DBName" ErrorMessage="请输入数据库名称" /></p>
        <p>数据库所有者：<asp:TextBox ID="DBOwner" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredDBOwner" runat="server" ControlToValidate="DBOwner" ErrorMessage="请输入数据库所有者" /></p>
        <p>密码：<asp:TextBox ID="DBOwenerPassWord" runat="server" TextMode="Password" />
            <asp:CheckBox ID="isExpressly" runat="server" Text="显示密码" AutoPostBack="true" OnCheckedChanged="isExpressly_CheckedChanged" /></p>
        <p class="error"><asp:Literal ID="Errors" runat="server" /></p>
        <asp:TextBox ID="connectionStringText" runat="server" Visible="false" />
        <p><asp:LinkButton ID="nextStep" runat="server" Text="下一步" /></p>
    </form>
</body>
</html>
