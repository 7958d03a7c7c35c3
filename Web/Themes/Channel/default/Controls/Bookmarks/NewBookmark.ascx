<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<% if (TempData["StatusMessageContent"] != null) { %><p class="status"><%= TempData["StatusMessageContent"] %></p><% } %>

<% if (TempData["StatusMessageType"] != null && TempData["StatusMessageType"].ToString() == "1") { %><p class="status">添加网摘成功</p><% } %>
<form method="post" action="<%= Url.Action("CreateBookmark", "ChannelBookmark", new { isCopy = false }) %>">
    <p>网址：<input type="text" name="BookmarkUrl" /></p>
    <p>标题：<input type="text" name="title" /></p>
    <p>描述：<textarea name="body"></textarea></p>
    <p>标签：<input type="text" name="itemTag" /></p>
    <p>公开：<select name="isPublic"><option value="true">是</option><option value="false">否</option></select></p>
    <p>评论：<textarea name="comment"></textarea></p>
    <input type="submit" value="添加" />
</form>
