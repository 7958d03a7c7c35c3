<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Bookmark.UserBookmark>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<h2><%= Html.Encode(ViewData["title"]) %></h2>
<ul class="bookmarks">
    <% foreach (UserBookmark bookmark in Model.Records) { %>
    <li class="bookmark">
        <a href="<%= SiteUrls.Instance().ShowBookmark(bookmark.BookmarkID) %>"><%= Html.Encode(bookmark.Title) %></a>
        (<a href="<%= SiteUrls.Instance().BookmarkRedirect(bookmark.BookmarkID, Url.Encode(bookmark.BookmarkUrl)) %>">访问</a>)
        <%= bookmark.IsPublic ? "" : "[私有]" %>
        <% foreach (UserTag tag in bookmark.UserTags) { %><a href="<%= Url.Action("ListUserBookmarksByTag", new { tagName = tag.TagName }) %>"><%= Html.Encode(tag.TagName) %></a> <% } %>
        <a href="<%= Url.Action("Vote", new { bookmarkID = bookmark.BookmarkID }) %>">支持</a>
        <a href="<%= Url.Action("Control_RecommendToMyClub", new { bookmarkID = bookmark.BookmarkID }) %>">推荐到群组</a>
    </li>
    <% } %>
</ul>
<p>共 <%= Model.TotalRecords %> 条</p>
