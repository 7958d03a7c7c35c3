<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.IEnumerable<DalroNia.Application.UserTag>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; %>
<ul>
<% foreach (DalroNia.Application.UserTag t in Model) { %>
    <li><a href="<%= Url.Action("ListPhotosByTag", "Photo", new { userDomainName = u, tagName = t.TagName }) %>"><%= Html.Encode(t.TagName) %></a> (<%= t.ItemCount %>)
    <a href="<%= Url.Action("ManagePhotoUserTags", "Photo", new { userDomainName = u, tagID = t.TagID }) %>">编辑</a>
    <a href="<%= Url.Action("DeletePhotoUserTag", "Photo", new { userDomainName = u, tagID = t.TagID }) %>">删除</a></li>
<% } %>
</ul>
