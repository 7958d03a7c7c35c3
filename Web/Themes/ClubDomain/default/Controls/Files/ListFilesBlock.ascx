<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.IList<DalroNia.Club.ClubApplicationCommend>>" %>
<%@ Import Namespace="DalroNia.Club" %>
<% if ((bool)ViewData["isShow"]) { %>
<h2>文件（<%= ViewData["totalRecords"] %>）</h2>
<ul id="filesBlock">
<% foreach (ClubApplicationCommend c in Model) { %>
    <li><%= Html.Encode(c.Subject) %></li>
<% } %>
</ul>
<% } %>
