<%@ Page Language="C#" AutoEventWireup="true" Inherits="DalroNia.Web.upgrade.Clean" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>PRIBENIX 3.2 升级</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>数据转换</h1>
        <p><asp:Literal ID="ExecuteResult" runat="server" /></p>
        <p><asp:HyperLink ID="NextButton" runat="server" NavigateUrl="~/Default.aspx" Visible="false" Text="访问站点" /></p>
    </form>
</body>
</html>
