<%@ Page Language="C#" AutoEventWireup="true" Inherits="DalroNia.Web.Install.Step2" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>PRIBENIX 3.2 安装向导 - 环境检测</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1>环境检测</h1>
        <table>
            <tr><td id="WebConfigtd" runat="server"><span id="WebConfigSpan" runat="server"></span><asp:Literal ID="WebConfigExamine" runat="server" /></td><td><asp:Literal ID="WebConfigStatus" runat="server" /></td></tr>
            <tr><td id="Uploadstd" runat="server"><span id="UploadsSpan" runat="server"></span><asp:Literal ID="UploadsExamine" runat="server" /></td><td><asp:Literal ID="UploadsStatus" runat="server" /></td></tr>
            <tr><td id="LogsTd" runat="server"><span id="LogsSpan" runat="server"></span><asp:Literal ID="LogsExamine" runat="server" /></td><td><asp:Literal ID="LogsStatus" runat="server" /></td></tr>
            <tr><td id="HttpCacheTd" runat="server"><span id="HttpCacheSpan" runat="server"></span><asp:Literal ID="HttpCacheExamine" runat="server" /></td><td><asp:Literal ID="HttpCacheStatus" runat="server" /></td></tr>
            <tr><td id="IndexFilestd" runat="server"><span id="IndexFilesSpan" runat="server"></span><asp:Literal ID="IndexFilesExamine" runat="server" /></td><td><asp:Literal ID="IndexFilesStatus" runat="server" /></td></tr>
            <tr><td id="FrameworkVersiontd" runat="server"><span id="FrameworkVersion" runat="server"></span><asp:Literal ID="FrameworkExamine" runat="server" /></td><td><asp:Literal ID="FrameworkStatus" runat="server" /></td></tr>
        </table>
        <p><asp:LinkButton ID="ReExamine" runat="server" Text="重新检测" /> <asp:LinkButton ID="NextStep" runat="server" Text="下一步" /></p>
    </form>
</body>
</html>
