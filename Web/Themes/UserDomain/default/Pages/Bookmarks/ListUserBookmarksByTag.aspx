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
    <% string userDomainName = (string)ViewContext.RouteData.Values["userDomainName"]; %>
    <p>
        <a href="<%= Url.Action("Home") %>">网摘首页</a> |
        <a href="<%= Url.Action("EditUserBookmark") %>">添加网摘</a> |
        <a href="<%= Url.Action("ManageBookmarks") %>">管理网摘</a> |
        <a href="<%= Url.Action("ManageUserCategories") %>">管理分类</a> |
        <a href="<%= Url.Action("ManageBookmarkUserTags") %>">管理标签</a> |
        <a href="<%= Url.Action("Home", "ChannelBookmark") %>">网摘频道</a>
    </p>
    <form method="post" action="<%= Url.Action("Search") %>">
        <input type="text" name="Keyword" /> <input type="submit" value="搜索我的网摘" />
    </form>

    <% Html.RenderAction("Control_ListUserBookmarksByTag", new { tagName = Request.QueryString["tagName"], pageIndex = Request.QueryString["pageIndex"] ?? "1" }); %>
    <% Html.RenderAction("Control_UserTagMap"); %>

</body>
</html>
