<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<DalroNia.Application.UserTag>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<ul class="userTags">
    <% foreach (UserTag tag in Model) { %>
    <li><a href="<%= Url.Action("ListUserBookmarksByTag", new { tagName = tag.TagName }) %>"><%= Html.Encode(tag.TagName) %></a> (<%= tag.ItemCount %>)</li>
    <% } %>
</ul>
<% if (ViewData["isManage"] != null) { %><a href="<%= Url.Action("ManageBookmarkUserTags") %>">管理标签</a><% } %>
