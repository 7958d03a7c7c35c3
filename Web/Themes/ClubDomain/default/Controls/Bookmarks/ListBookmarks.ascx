<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Club.ClubApplicationCommend>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Club" %>
<ul class="commends">
    <% foreach (ClubApplicationCommend commend in Model.Records) { %>
    <li class="commend"><a href="<%= SiteUrls.Instance().ShowBookmark(commend.ThreadID) %>"><%= Html.Encode(commend.Subject) %></a> <%= Html.Encode(commend.Commender) %> <%= commend.CommendedDate %></li>
    <% } %>
</ul>
<p>共 <%= Model.TotalRecords %> 条
<% for (int i = 1; i <= (Model.TotalRecords + Model.PageSize - 1) / Model.PageSize; i++) { %> <a href="?pageIndex=<%= i %>"><%= i %></a><% } %></p>
