<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Bookmark.Bookmark>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<% if (TempData["StatusMessageContent"] != null) { %><p class="status"><%= TempData["StatusMessageContent"] %></p><% } %>

<% if (TempData["StatusMessageType"] != null && TempData["StatusMessageType"].ToString() == "0") { %><p class="status">您已经收藏该网摘，无需再次收藏</p><% } %>
<% if (TempData["StatusMessageType"] != null && TempData["StatusMessageType"].ToString() == "1") { %><p class="status">收藏成功</p><% } %>
<form method="post" action="<%= Url.Action("CreateBookmark", "ChannelBookmark", new { isCopy = true }) %>">
    <p>网址：<input type="text" name="BookmarkUrl" value="<%= Html.Encode(Model.BookmarkUrl) %>" /></p>
    <p>标题：<input type="text" name="title" value="<%= Html.Encode(Model.Title) %>" /></p>
    <p>描述：<textarea name="body"><%= Html.Encode(Model.Body) %></textarea></p>
    <p>标签：<input type="text" name="itemTag" value="<%= Html.Encode(ViewData["tagList"]) %>" /></p>
    <p>我的分类：<select name="bookmarkUserCategoryDDL"><option value="-1"></option>
        <% System.Collections.Generic.List<UserCategory> userCategories = ViewData["userCategories"] as System.Collections.Generic.List<UserCategory>; if (userCategories != null) foreach (UserCategory category in userCategories) { %>
        <option value="<%= category.CategoryID %>"><%= Html.Encode(category.CategoryName) %></option>
        <% } %></select></p>
    <p>公开：<select name="isPublic"><option value="true">是</option><option value="false">否</option></select></p>
    <p>评论：<textarea name="comment"></textarea></p>
    <input type="submit" value="收藏" />
</form>
