<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<DalroNia.Application.UserCategory>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<ul class="userCategories">
    <% foreach (UserCategory category in Model) { %>
    <li><a href="<%= Url.Action("ListUserBookmarksByCategory", new { categoryID = category.CategoryID }) %>"><%= Html.Encode(category.CategoryName) %></a> (<%= category.ItemCount %>)</li>
    <% } %>
</ul>
<% if (ViewData["isManage"] != null) { %><a href="<%= Url.Action("ManageUserCategories") %>">管理分类</a><% } %>
