<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Common.PagingDataSet<DalroNia.Bookmark.Bookmark>>" %>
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
        <a href="<%= Url.Action("ManageBookmarks", new { status = AuditingStatusesForDisplay.Pass }) %>">已通过</a> |
        <a href="<%= Url.Action("ManageBookmarks", new { status = AuditingStatusesForDisplay.Pending }) %>">待审核</a> |
        <a href="<%= Url.Action("ManageBookmarks", new { status = AuditingStatusesForDisplay.Rejected }) %>">未通过</a>
    </p>
    <form method="post" action="<%= Url.Action("SearchBookmark", new { status = status }) %>">
        标题：<input type="text" name="searchBodyKeywords" /> 用户ID：<input type="text" name="searchUserID" /> <input type="submit" value="搜索" />
    </form>
    <form method="post" action="<%= Url.Action("DeleteBookmarks") %>">
        <table>
            <% foreach (Bookmark bookmark in Model.Records) { %>
            <tr>
                <td><input type="checkbox" name="bookmarkCheckBoxGroup" value="<%= bookmark.BookmarkID %>" /></td>
                <td><a href="<%= SiteUrls.Instance().ShowBookmark(bookmark.BookmarkID) %>"><%= Html.Encode(bookmark.Title) %></a></td>
                <td><%= Html.Encode(bookmark.Author) %></td>
                <td><%= bookmark.SiteCategory == null ? "" : Html.Encode(bookmark.SiteCategory.CategoryName) %></td>
                <td><a href="<%= Url.Action("Control_EditBookmark", new { bookmarkID = bookmark.BookmarkID, pageIndex = Model.PageIndex }) %>">编辑</a></td>
                <td><a href="<%= Url.Action("DeleteBookmark", new { bookmarkID = bookmark.BookmarkID }) %>">删除</a></td>
            </tr>
            <% } %>
        </table>
        <input type="submit" value="删除选中" />
        <input type="submit" value="通过" formaction="<%= Url.Action("UpdateBookmarkAuditingStatuses", new { isPass = true }) %>" />
        <input type="submit" value="不通过" formaction="<%= Url.Action("UpdateBookmarkAuditingStatuses", new { isPass = false }) %>" />
        <input type="submit" value="设置类别" formaction="<%= Url.Action("Control_EditBookmarkSiteCategory", new { status = status }) %>" />
        <input type="submit" value="批量设置类别" formaction="<%= Url.Action("Control_SetSiteCategories") %>" />
    </form>
    <p>共 <%= Model.TotalRecords %> 条
    <% for (int i = 1; i <= (Model.TotalRecords + Model.PageSize - 1) / Model.PageSize; i++) { %> <a href="<%= Url.Action("ManageBookmarks", new { status = status, pageIndex = i }) %>"><%= i %></a><% } %></p>

</body>
</html>
