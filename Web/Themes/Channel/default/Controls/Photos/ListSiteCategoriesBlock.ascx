<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<h3>分类</h3>
<ul>
<% foreach (DalroNia.Application.SiteCategory c in (System.Collections.Generic.List<DalroNia.Application.SiteCategory>)ViewData["fristCategories"]) { %>
    <li><a href="<%= Url.Action("ListPhotosByCategory", "ChannelPhoto", new { categoryID = c.CategoryID }) %>"><%= Html.Encode(c.CategoryName) %></a></li>
<% } %>
</ul>
<% if (ViewData["secondCategories"] != null) { %>
<ul>
<% foreach (DalroNia.Application.SiteCategory c in (System.Collections.Generic.List<DalroNia.Application.SiteCategory>)ViewData["secondCategories"]) { %>
    <li><a href="<%= Url.Action("ListPhotosByCategory", "ChannelPhoto", new { categoryID = c.CategoryID }) %>"><%= Html.Encode(c.CategoryName) %></a></li>
<% } %>
</ul>
<% } %>
