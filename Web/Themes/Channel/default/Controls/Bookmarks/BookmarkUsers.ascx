<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<DalroNia.Bookmark.UserBookmark>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<ul class="collectors">
    <% foreach (UserBookmark userBookmark in Model) { %>
    <li class="collector"><%= Html.Encode(userBookmark.Author) %> <%= userBookmark.DateCreated %></li>
    <% } %>
</ul>
