<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Html.Encode(ViewData["PageTitle"]) %></title>
</head>
<body>
    <% if (TempData["StatusMessageContent"] != null) { %><p class="status"><%= Html.Encode(TempData["StatusMessageContent"]) %></p><% } %>
    <h1>图片站点分类</h1>
    <p>分类层级: <%= ViewData["SiteCategoryDepth"] %></p>
    <ul>
    <% foreach (DalroNia.Application.SiteCategory c in DalroNia.Application.SiteCategories.Instance(ApplicationIDs.Instance().Gallery()).GetRoots()) { %>
        <li><%= c.CategoryID %> <%= Html.Encode(c.CategoryName) %></li>
    <% } %>
    </ul>
</body>
</html>
