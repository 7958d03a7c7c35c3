<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Html.Encode(ViewData["PageTitle"] ?? "网摘") %></title>
</head>
<body>
    <p>
        <a href="<%= Url.Action("Home", "ChannelBookmark") %>">网摘首页</a> |
        <a href="<%= Url.Action("BookmarkTagMap", "ChannelBookmark") %>">标签地图</a> |
        <a href="<%= Url.Action("ListCommendBookmarks", "ChannelBookmark") %>">推荐网摘</a> |
        <a href="<%= Url.Action("CopyToMyBookmarkByRightClick", "ChannelBookmark") %>">添加网摘</a>
    </p>
    <form method="post" action="<%= Url.Action("Search", "ChannelBookmark") %>">
        <input type="text" name="Keyword" /> <input type="submit" value="搜索网摘" />
    </form>

    <p>
        <a href="<%= Url.Action("Home", new { sortBy = BookmarkSortBy.Hot }) %>">热门网摘</a> |
        <a href="<%= Url.Action("Home", new { sortBy = BookmarkSortBy.CreateDate }) %>">最新网摘</a>
    </p>
    <% Html.RenderAction("Control_ListBookmarksBySort", new { sortBy = ViewData["sortBy"], pageIndex = ViewData["pageIndex"] }); %>
    <h2>站点类别</h2>
    <% Html.RenderAction("Control_Categories"); %>
    <h2>热门标签</h2>
    <% Html.RenderAction("Control_SiteTag"); %>
    <h2>推荐网摘</h2>
    <% Html.RenderAction("Control_ListCommendBookmarks"); %>

</body>
</html>
