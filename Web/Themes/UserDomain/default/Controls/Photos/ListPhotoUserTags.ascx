<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.IEnumerable<DalroNia.Application.UserTag>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; %>
<h3>标签</h3>
<ul>
<% foreach (DalroNia.Application.UserTag t in Model) { %>
    <li><a href="<%= Url.Action("ListPhotosByTag", "Photo", new { userDomainName = u, tagName = t.TagName }) %>"><%= Html.Encode(t.TagName) %></a> (<%= t.ItemCount %>)
    </li>
<% } %>
</ul>
