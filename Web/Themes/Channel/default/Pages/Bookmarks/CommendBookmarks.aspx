<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<System.Collections.Generic.List<DalroNia.Bookmark.Bookmark>>" %>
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

    <h1>推荐网摘</h1>
    <ul>
        <% foreach (Bookmark bookmark in Model) { if (bookmark == null) continue; %>
        <li><a href="<%= SiteUrls.Instance().ShowBookmark(bookmark.BookmarkID) %>"><%= Html.Encode(bookmark.Title) %></a></li>
        <% } %>
    </ul>
    <p><a href="<%= Url.Action("ListCommendBookmarks", new { pageIndex = (int)ViewData["pageIndex"] + 1 }) %>">下一页</a></p>

</body>
</html>
