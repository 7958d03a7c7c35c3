<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<DalroNia.Application.UserCategory>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<table>
    <% foreach (UserCategory category in Model) { %>
    <tr>
        <td><%= Html.Encode(category.CategoryName) %></td>
        <td><%= category.ItemCount %></td>
        <td><a href="<%= Url.Action("Control_EditUserCategory", new { categoryID = category.CategoryID }) %>">编辑</a></td>
        <td><a href="<%= Url.Action("DeleteUserCategory", new { categoryID = category.CategoryID }) %>">删除</a></td>
    </tr>
    <% } %>
</table>
