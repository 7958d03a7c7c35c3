<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<DalroNia.Application.UserTag>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<table>
    <% foreach (UserTag tag in Model) { %>
    <tr>
        <td><%= Html.Encode(tag.TagName) %></td>
        <td><%= tag.ItemCount %></td>
        <td><a href="<%= Url.Action("Control_EditUserTag", new { tagID = tag.TagID }) %>">编辑</a></td>
        <td><a href="<%= Url.Action("DeleteUserTag", new { tagID = tag.TagID }) %>">删除</a></td>
    </tr>
    <% } %>
</table>
