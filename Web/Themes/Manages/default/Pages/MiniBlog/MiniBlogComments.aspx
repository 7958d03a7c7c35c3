<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Common.PagingDataSet<DalroNia.MiniBlog.MiniBlogComment>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.MiniBlog" %>
<%@ Import Namespace="DalroNia.MiniBlog.Controllers" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Html.Encode(ViewData["PageTitle"]) %></title>
</head>
<body>
    <% if (TempData["StatusMessageContent"] != null) { %><p class="status"><%= Html.Encode(TempData["StatusMessageContent"]) %></p><% } %>
    <h1>迷你博客评论管理</h1>
    <p><a href="<%= Url.Action("MiniBlogThreads", "ManageMiniBlog") %>">迷你博客主题管理</a></p>
    <p>状态: <% foreach (AuditingStatusesForDisplay s in new AuditingStatusesForDisplay[] { AuditingStatusesForDisplay.All, AuditingStatusesForDisplay.Success, AuditingStatusesForDisplay.Pending, AuditingStatusesForDisplay.Rejected }) { %>
        <a href="<%= Url.Action("MiniBlogComments", "ManageMiniBlog", new { status = s }) %>"><%= s %></a> <% } %></p>
    <form method="post" action="<%= Url.Action("DeleteBlogThreadsOrComments", "ManageMiniBlog", new { returnUrl = Request.RawUrl, DelCate = MiniBlogThreadOrComment.Comments }) %>">
    <ul>
    <% foreach (MiniBlogComment t in Model.Records) { %>
        <li><input type="checkbox" name="CheckBoxGroup" value="<%= t.CommentID %>" /> <%= Html.Encode(t.Author) %>: <%= t.Body %> (<%= t.AuditingStatus %>)</li>
    <% } %>
    </ul>
    <input type="submit" value="删除" />
    </form>
    <form method="post" action="<%= Url.Action("UpdateThreadorCommentStatus", "ManageMiniBlog", new { returnUrl = Request.RawUrl, ActionCate = MiniBlogThreadOrComment.Comments }) %>">
        ID(逗号分隔): <input type="text" name="CheckBoxGroup" />
        <select name="auditingStatus"><option value="Success">通过</option><option value="Pending">待审核</option><option value="Fail">不通过</option></select>
        <input type="submit" value="设置状态" />
    </form>
    <% for (int i = 1; i <= (Model.TotalRecords + Model.PageSize - 1) / Model.PageSize; i++) { %><a href="?PageIndex=<%= i %>&amp;status=<%= ViewData["status"] %>"><%= i %></a> <% } %>
</body>
</html>
