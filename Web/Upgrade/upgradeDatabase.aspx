<%@ Page Language="C#" AutoEventWireup="true" Inherits="DalroNia.Web.upgrade.upgradeDatabase" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>PRIBENIX 3.1 升级到 3.2</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>升级数据库</h1>
        <div id="NoticeDiv" runat="server">升级前请备份数据库。将把 v3.1 的数据库升级到 v3.2。</div>
        <p><asp:Literal ID="ExecuteResult" runat="server" /></p>
        <p><asp:LinkButton ID="UpgradeButton" runat="server" Text="升级数据库" /></p>
    </form>
</body>
</html>
