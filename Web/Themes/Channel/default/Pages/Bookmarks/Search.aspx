<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Common.SearchResultDataSet<DalroNia.Bookmark.Bookmark>>" %>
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

    <% BookmarkFullTextQuery query = (BookmarkFullTextQuery)ViewData["Query"]; %>
    <h1>搜索：<%= Html.Encode(query.Keyword) %></h1>
    <% if (Model != null) { %>
    <p>共 <%= Model.TotalRecords %> 条结果</p>
    <ul>
        <% foreach (Bookmark bookmark in Model.Records) { %>
        <li class="result"><a href="<%= SiteUrls.Instance().ShowBookmark(bookmark.BookmarkID) %>"><%= bookmark.Title %></a> <%= bookmark.Body %></li>
        <% } %>
    </ul>
    <% for (int i = 1; i <= (Model.TotalRecords + Model.PageSize - 1) / Model.PageSize; i++) { %> <a href="<%= Url.Action("Search", new { Keyword = query.Keyword, SearchScopeUserID = query.SearchScopeUserID > 0 ? (object)query.SearchScopeUserID : null, pageIndex = i }) %>"><%= i %></a><% } %>
    <% } %>

</body>
</html>
