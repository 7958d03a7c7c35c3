<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<DalroNia.Bookmark.Bookmark>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<ul>
    <% foreach (Bookmark bookmark in Model) { %>
        <li><a href="<%= SiteUrls.Instance().ShowBookmark(bookmark.BookmarkID) %>"><%= Html.Encode(bookmark.Title) %></a></li>
    <% } %>
</ul>
