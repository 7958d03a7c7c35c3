<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Html.Encode(ViewData["PageTitle"]) %></title>
</head>
<body>
    <h1>管理推荐文件</h1>
    <% Html.RenderAction("Control_ManageCommendedFiles", "ClubFile", new { clubDomainName = ViewContext.RouteData.Values["clubDomainName"] }); %>
</body>
</html>
