<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<DalroNia.Club.ClubApplicationCommend>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Club" %>
<ul>
    <% foreach (ClubApplicationCommend commend in Model) { %>
    <li class="commend"><a href="<%= SiteUrls.Instance().ShowBookmark(commend.ThreadID) %>"><%= Html.Encode(commend.Subject) %></a> <%= Html.Encode(commend.Commender) %> <%= commend.CommendedDate %></li>
    <% } %>
</ul>
