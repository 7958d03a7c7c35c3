<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Club.ClubApplicationCommend>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Club" %>
<% if ((bool)ViewData["isShow"]) { %>
<ul>
    <% foreach (ClubApplicationCommend commend in Model.Records) { %>
    <li class="commend"><a href="<%= SiteUrls.Instance().ShowBookmark(commend.ThreadID) %>"><%= Html.Encode(commend.Subject) %></a> <%= Html.Encode(commend.Commender) %> <%= commend.CommendedDate %></li>
    <% } %>
</ul>
<% } %>
