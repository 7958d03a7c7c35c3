<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Bookmark.UserBookmark>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<ul>
    <% foreach (UserBookmark bookmark in Model.Records) { %>
    <li><a href="<%= SiteUrls.Instance().ShowBookmark(bookmark.BookmarkID) %>"><%= Html.Encode(bookmark.Title) %></a></li>
    <% } %>
</ul>
