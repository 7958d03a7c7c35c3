<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Html.Encode(ViewData["PageTitle"]) %></title>
</head>
<body>
    <% if (TempData["StatusMessageContent"] != null) { %><p class="status"><%= Html.Encode(TempData["StatusMessageContent"]) %></p><% } %>
    <h1>图片评论管理</h1>
    <p>状态: <% foreach (AuditingStatusesForDisplay s in new AuditingStatusesForDisplay[] { AuditingStatusesForDisplay.Passed, AuditingStatusesForDisplay.PendingApproval, AuditingStatusesForDisplay.Rejected, AuditingStatusesForDisplay.Recycled }) { %>
        <a href="<%= Url.Action("ListGalleryComments", "ManageGallery", new { status = s }) %>"><%= s %></a> <% } %></p>
    <form method="get" action="<%= Url.Action("ListGalleryComments", "ManageGallery") %>">用户ID: <input type="text" name="CommentUserID" /> 关键字: <input type="text" name="CommentKeyWords" /> <input type="submit" value="筛选" /></form>
    <% Html.RenderAction("Control_ListGalleryComments", "ManageGallery", new { status = ViewData["status"], pageIndex = Request.QueryString["pageIndex"] }); %>
</body>
</html>
