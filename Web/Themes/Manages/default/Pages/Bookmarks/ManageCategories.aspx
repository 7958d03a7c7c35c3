<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Html.Encode(ViewData["PageTitle"]) %></title>
</head>
<body>
    <p>
        <a href="<%= Url.Action("ManageBookmarks") %>">网摘管理</a> |
        <a href="<%= Url.Action("ManageComments") %>">评论管理</a> |
        <a href="<%= Url.Action("ManageCategories") %>">站点类别</a>
    </p>

    <h1>网摘站点类别（<%= (int)ViewData["SiteCategoryDepth"] + 1 %> 层）</h1>
    <ul>
        <% foreach (SiteCategory category in SiteCategories.Instance(ApplicationIDs.Instance().Bookmark()).GetAll()) { %>
        <li><%= new string('-', category.Depth * 2) %><%= Html.Encode(category.CategoryName) %> (<%= category.ItemCount %>)</li>
        <% } %>
    </ul>

</body>
</html>
