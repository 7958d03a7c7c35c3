<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<System.Collections.Generic.List<DalroNia.Application.SiteTag>>" %>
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

    <h1>标签地图</h1>
    <ul>
        <% foreach (SiteTag tag in Model) { %>
        <li><a href="<%= Url.Action("ListBookmarksByTag", new { tagName = tag.TagName }) %>"><%= Html.Encode(tag.TagName) %></a> (<%= tag.ItemCount %>)</li>
        <% } %>
    </ul>

</body>
</html>
