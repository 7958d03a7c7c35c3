<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<DalroNia.Bookmark.BookmarkVote>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<ul class="backers">
    <% foreach (BookmarkVote vote in Model) { %>
    <li class="backer"><%= Html.Encode(vote.Author) %></li>
    <% } %>
</ul>
