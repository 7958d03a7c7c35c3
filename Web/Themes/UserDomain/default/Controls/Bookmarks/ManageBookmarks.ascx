<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Bookmark.UserBookmark>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<form method="post" action="<%= Url.Action("DeleteBookmarks") %>">
    <table>
        <% foreach (UserBookmark bookmark in Model.Records) { %>
        <tr>
            <td><input type="checkbox" name="userBookmarkCheckBoxGroup" value="<%= bookmark.UserBookmarkID %>" /></td>
            <td><a href="<%= SiteUrls.Instance().ShowBookmark(bookmark.BookmarkID) %>"><%= Html.Encode(bookmark.Title) %></a></td>
            <td><%= bookmark.IsPublic ? "公开" : "私有" %></td>
            <td><a href="<%= Url.Action("EditUserBookmark", new { bookmarkID = bookmark.UserBookmarkID }) %>">编辑</a></td>
            <td><a href="<%= Url.Action("DeleteBookmark", new { bookmarkID = bookmark.UserBookmarkID, pageIndex = Model.PageIndex }) %>">删除</a></td>
        </tr>
        <% } %>
    </table>
    <input type="submit" value="删除选中" />
</form>
<p>共 <%= Model.TotalRecords %> 条
<% for (int i = 1; i <= (Model.TotalRecords + Model.PageSize - 1) / Model.PageSize; i++) { %> <a href="<%= Url.Action("ManageBookmarks", new { pageIndex = i }) %>"><%= i %></a><% } %></p>
