<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<DalroNia.Application.SiteCategory>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<ul class="categories">
    <% foreach (SiteCategory category in Model) { %>
    <li><a href="<%= Url.Action("ListBookmarksByCategory", "ChannelBookmark", new { categoryID = category.CategoryID }) %>"><%= Html.Encode(category.CategoryName) %></a></li>
    <% } %>
</ul>
<% System.Collections.Generic.List<SiteCategory> children = ViewData["childCategories"] as System.Collections.Generic.List<SiteCategory>; if (children != null) { %>
<ul class="childCategories">
    <% foreach (SiteCategory category in children) { %>
    <li><a href="<%= Url.Action("ListBookmarksByCategory", "ChannelBookmark", new { categoryID = category.CategoryID }) %>"><%= Html.Encode(category.CategoryName) %></a></li>
    <% } %>
</ul>
<% } %>
