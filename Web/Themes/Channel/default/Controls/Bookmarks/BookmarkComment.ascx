<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Bookmark.BookmarkComment>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<% if (TempData["StatusMessageContent"] != null) { %><p class="status"><%= TempData["StatusMessageContent"] %></p><% } %>

<% User user = (User)ViewData["user"]; int bookmarkID = (int)ViewData["bookmarkID"]; %>
<ul class="comments">
    <% foreach (BookmarkComment comment in Model.Records) { %>
    <li class="comment">
        <%= Html.Encode(comment.Author) %>：<%= comment.Comment %> (<%= comment.AuditingStatus == AuditingStatuses.Approved ? "已通过" : "待审核" %>)
        <% if ((!user.IsAnonymous && comment.UserID == user.UserID) || user.IsContentAdministrator) { %>
        <a href="<%= Url.Action("DeleteBookmarkComment", "ChannelBookmark", new { commentID = comment.CommentID, bookmarkID = bookmarkID, pageIndex = Model.PageIndex }) %>">删除</a>
        <% } %>
        <% if (user.IsContentAdministrator && comment.AuditingStatus != AuditingStatuses.Approved) { %>
        <a href="<%= Url.Action("UpdateCommentAuditingStatus", "ChannelBookmark", new { commentID = comment.CommentID, bookmarkID = bookmarkID, pageIndex = Model.PageIndex }) %>">通过</a>
        <% } %>
    </li>
    <% } %>
</ul>
<form method="post" action="<%= Url.Action("CreateBookmarkComment", "ChannelBookmark", new { bookmarkID = bookmarkID, pageIndex = Model.PageIndex }) %>">
    <textarea name="textComment"><%= Html.Encode(TempData["textComment"]) %></textarea>
    <% if (user.IsAnonymous) { %>
    <p>验证码：<input type="text" name="verifyCode" /> <img src="<%= SiteUrls.Instance().VerifyCodeImage(4, 12, false) %>" alt="验证码" /></p>
    <% } %>
    <input type="submit" value="发表评论" />
</form>
