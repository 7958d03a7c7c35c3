<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.IList<DalroNia.Application.UserCategory>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; %>
<ul>
<% foreach (DalroNia.Application.UserCategory c in Model) { %>
    <li><a href="<%= Url.Action("ListPhotosByCategory", "Photo", new { userDomainName = u, categoryID = c.CategoryID }) %>"><%= Html.Encode(c.CategoryName) %></a> (<%= c.ItemCount %>)
    <a href="<%= Url.Action("EditPhotoCategory", "Photo", new { userDomainName = u, categoryID = c.CategoryID }) %>">编辑</a>
    <a href="<%= Url.Action("DeletePhotoCategory", "Photo", new { userDomainName = u, categoryID = c.CategoryID }) %>">删除</a></li>
<% } %>
</ul>
