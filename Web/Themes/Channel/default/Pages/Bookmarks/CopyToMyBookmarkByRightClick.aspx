<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Bookmark.Bookmark>" %>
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

    <h1>添加到我的网摘</h1>
<% if (TempData["StatusMessageContent"] != null) { %><p class="status"><%= TempData["StatusMessageContent"] %></p><% } %>
    <% if (TempData["StatusMessageType"] != null && TempData["StatusMessageType"].ToString() == "0") { %><p class="status">您已经收藏该网摘，无需再次收藏</p><% } %>
    <% if (TempData["StatusMessageType"] != null && TempData["StatusMessageType"].ToString() == "1") { %><p class="status">添加网摘成功</p><% } %>
    <form method="post" action="<%= Url.Action("CreateBookmarkByRightClick") %>">
        <p>网址：<input type="text" name="BookmarkUrl" value="<%= Html.Encode(Model.BookmarkUrl) %>" /></p>
        <p>标题：<input type="text" name="title" value="<%= Html.Encode(Model.Title) %>" /></p>
        <p>缩略图：<input type="text" name="thumbnailUrl" /></p>
        <p>描述：<textarea name="body"><%= Html.Encode(Model.Body) %></textarea></p>
        <p>标签：<input type="text" name="itemTag" /></p>
        <p>评分：<input type="text" name="star" value="0" /></p>
        <p>我的分类：<select name="bookmarkUserCategoryDDL"><option value="-1"></option>
            <% System.Collections.Generic.List<UserCategory> userCategories = ViewData["userCategories"] as System.Collections.Generic.List<UserCategory>; if (userCategories != null) foreach (UserCategory category in userCategories) { %>
            <option value="<%= category.CategoryID %>"><%= Html.Encode(category.CategoryName) %></option>
            <% } %></select></p>
        <p>站点类别：<select name="bookmarkSiteCategoryDDL"><option value="0"></option>
            <% foreach (SiteCategory category in SiteCategories.Instance(ApplicationIDs.Instance().Bookmark()).GetAll()) { %>
            <option value="<%= category.CategoryID %>"><%= Html.Encode(category.CategoryName) %></option>
            <% } %></select></p>
        <p>公开：<select name="isPublic"><option value="true">是</option><option value="false">否</option></select></p>
        <p>评论：<textarea name="comment"></textarea></p>
        <input type="submit" value="添加" />
    </form>

</body>
</html>
