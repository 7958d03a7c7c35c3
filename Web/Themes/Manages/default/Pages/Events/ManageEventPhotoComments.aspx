<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Common.PagingDataSet<DalroNia.Event.EventPhotoComment>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Event" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
<% string ret = Request.Url.PathAndQuery; %>
<h1>管理活动照片评论</h1>
<p>审核状态: <% foreach (AuditingStatusesForDisplay s in new AuditingStatusesForDisplay[] { AuditingStatusesForDisplay.WaitingAuditing, AuditingStatusesForDisplay.Passed, AuditingStatusesForDisplay.Rejected, AuditingStatusesForDisplay.All }) { %>
    <a href="<%= Url.Action("ManageEventPhotosComments", "ManageEvent", new { auditingStatusForDisplay = s }) %>"><%= s %></a> <% } %></p>
<form method="get" action="<%= Url.Action("ManageEventPhotosComments", "ManageEvent") %>">
    <input type="hidden" name="auditingStatusForDisplay" value="<%= ViewData["AuditingStatusForDisplay"] %>" />
    关键字: <input type="text" name="Keyword" /> 用户ID: <input type="text" name="userID" /> <input type="submit" value="搜索" />
</form>
<form method="post" action="<%= Url.Action("DeleteEventPhotoComments", "ManageEvent", new { returnUrl = ret }) %>">
<table id="comments">
<% foreach (EventPhotoComment c in Model.Records) { %>
    <tr><td><input type="checkbox" name="CheckBoxGroup" value="<%= c.CommentID %>" /></td>
        <td><%= c.CommentID %></td><td class="commentBody"><%= Html.Encode(c.Body) %></td><td><%= Html.Encode(c.Author) %></td><td><%= c.AuditingStatus %></td>
        <td><a href="<%= Url.Action("DeleteEventPhotoComment", "ManageEvent", new { commentID = c.CommentID, returnUrl = ret }) %>">删除</a></td></tr>
<% } %>
</table>
<p>共 <%= Model.TotalRecords %> 条
    <input type="submit" value="删除" />
    <input type="submit" value="通过" formaction="<%= Url.Action("SetEventPhotoCommentsAuditingStatus", "ManageEvent", new { isPass = true, returnUrl = ret }) %>" />
    <input type="submit" value="不通过" formaction="<%= Url.Action("SetEventPhotoCommentsAuditingStatus", "ManageEvent", new { isPass = false, returnUrl = ret }) %>" /></p>
</form>
</asp:Content>
