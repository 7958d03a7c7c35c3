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

    <% Bookmark bookmark = (Bookmark)ViewData["bookmark"]; %>
    <% Html.RenderAction("Control_ShowBookmark", new { bookmarkID = bookmark.BookmarkID }); %>
    <h2>收藏者</h2>
    <% Html.RenderAction("Control_ListFavoriteUsers", new { bookmarkID = bookmark.BookmarkID }); %>
    <h2>支持者</h2>
    <% Html.RenderAction("Control_ListBackers", new { bookmarkID = bookmark.BookmarkID }); %>
    <h2>评论</h2>
    <% Html.RenderAction("Control_ListBookmarkComment", new { bookmarkID = bookmark.BookmarkID, pageIndex = ViewData["pageIndex"] }); %>

</body>
</html>
