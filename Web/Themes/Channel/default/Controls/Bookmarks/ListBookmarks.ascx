<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Bookmark.Bookmark>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<ul class="bookmarks">
    <% foreach (Bookmark bookmark in Model.Records) { %>
        <li>
            <a href="<%= SiteUrls.Instance().ShowBookmark(bookmark.BookmarkID) %>"><%= Html.Encode(bookmark.Title) %></a>
            (<a href="<%= SiteUrls.Instance().BookmarkRedirect(bookmark.BookmarkID, Url.Encode(bookmark.BookmarkUrl)) %>">访问</a>)
            收藏 <%= bookmark.UserCount %> · 点击 <%= bookmark.HitTimes %> · 支持 <%= bookmark.BackerCount %> · 评论 <%= bookmark.CommentCount %>
            <% foreach (UserTag tag in bookmark.Tags) { %><a href="<%= Url.Action("ListBookmarksByTag", "ChannelBookmark", new { tagName = tag.TagName }) %>"><%= Html.Encode(tag.TagName) %></a> <% } %>
            <a href="<%= Url.Action("Control_CopyToMyBookmark", "ChannelBookmark", new { bookmarkID = bookmark.BookmarkID }) %>">收藏</a>
            <a href="<%= Url.Action("VoteForShow", "ChannelBookmark", new { bookmarkID = bookmark.BookmarkID }) %>">支持</a>
            <% User user = ViewData["user"] as User; if (user != null && user.IsContentAdministrator) { %><a href="<%= Url.Action("DeleteBookmarkForShow", "ChannelBookmark", new { bookmarkID = bookmark.BookmarkID }) %>">删除</a><% } %>
        </li>
    <% } %>
</ul>
<p>共 <%= Model.TotalRecords %> 条
<% for (int i = 1; i <= (Model.TotalRecords + Model.PageSize - 1) / Model.PageSize; i++) { %> <a href="?pageIndex=<%= i %>"><%= i %></a><% } %></p>
