<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Common.PagingDataSet<DalroNia.Bookmark.BookmarkComment>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Html.Encode(ViewData["PageTitle"]) %></title>
</head>
<body>
    <p>
        <a href="<%= Url.Action("ManageBookmarks") %>">网摘管理</a> |
        <a href="<%= Url.Action("ManageComments") %>">评论管理</a> |
        <a href="<%= Url.Action("ManageCategories") %>">站点类别</a>
    </p>

    <% object status = ViewData["status"]; %>
    <p>
        <a href="<%= Url.Action("ManageComments", new { status = AuditingStatusesForDisplay.Pending }) %>">待审核</a> |
        <a href="<%= Url.Action("ManageComments", new { status = AuditingStatusesForDisplay.Approved }) %>">已通过</a> |
        <a href="<%= Url.Action("ManageComments", new { status = AuditingStatusesForDisplay.Rejected }) %>">未通过</a>
    </p>
    <form method="post" action="<%= Url.Action("SearchBookmarkComments", new { status = status }) %>">
        内容：<input type="text" name="searchBodyKeywords" /> 用户ID：<input type="text" name="searchUserID" /> <input type="submit" value="搜索" />
    </form>
    <form method="post" action="<%= Url.Action("DeleteComments") %>">
        <table>
            <% foreach (BookmarkComment comment in Model.Records) { %>
            <tr>
                <td><input type="checkbox" name="commentCheckBoxGroup" value="<%= comment.CommentID %>:<%= comment.BookmarkID %>" /></td>
                <td><%= Html.Encode(comment.Author) %></td>
                <td><%= comment.Comment %></td>
                <td><a href="<%= SiteUrls.Instance().ShowBookmark(comment.BookmarkID) %>">网摘</a></td>
                <td><a href="<%= Url.Action("DeleteComment", new { commentID = comment.CommentID, bookmarkID = comment.BookmarkID }) %>">删除</a></td>
            </tr>
            <% } %>
        </table>
        <input type="submit" value="删除选中" />
        <input type="submit" value="通过" formaction="<%= Url.Action("UpdateCommentAuditingStatuses", new { isPass = true }) %>" />
        <input type="submit" value="不通过" formaction="<%= Url.Action("UpdateCommentAuditingStatuses", new { isPass = false }) %>" />
    </form>
    <p>共 <%= Model.TotalRecords %> 条
    <% for (int i = 1; i <= (Model.TotalRecords + Model.PageSize - 1) / Model.PageSize; i++) { %> <a href="<%= Url.Action("ManageComments", new { status = status, pageIndex = i }) %>"><%= i %></a><% } %></p>

</body>
</html>
