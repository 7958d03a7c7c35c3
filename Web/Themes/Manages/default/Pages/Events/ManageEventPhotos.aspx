<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Common.PagingDataSet<DalroNia.Event.EventPhoto>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Event" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
<% string ret = Request.Url.PathAndQuery; %>
<h1>管理活动照片</h1>
<p>审核状态: <% foreach (AuditingStatusesForDisplay s in new AuditingStatusesForDisplay[] { AuditingStatusesForDisplay.WaitingAuditing, AuditingStatusesForDisplay.Editted, AuditingStatusesForDisplay.Passed, AuditingStatusesForDisplay.Rejected, AuditingStatusesForDisplay.All }) { %>
    <a href="<%= Url.Action("ManageEventPhotos", "ManageEvent", new { auditingStatusForDisplay = s }) %>"><%= s %></a> <% } %></p>
<form method="post" action="<%= Url.Action("SearchEventPhotos", "ManageEvent", new { auditingStatusForDisplay = ViewData["AuditingStatusForDisplay"] }) %>">
    关键字: <input type="text" name="subjectKeywords" /> 上传者ID: <input type="text" name="userID" /> <input type="submit" value="搜索" />
</form>
<form method="post" action="<%= Url.Action("DeleteEventPhotos", "ManageEvent", new { returnUrl = ret }) %>">
<table id="photos">
<% foreach (EventPhoto p in Model.Records) { %>
    <tr><td><input type="checkbox" name="CheckBoxGroup" value="<%= p.AttachmentID %>" /></td>
        <td><%= p.AttachmentID %></td><td class="photoName"><%= Html.Encode(p.FriendlyFileName) %></td><td><%= p.EventID %></td>
        <td><%= Html.Encode(p.Author) %></td><td><%= p.AuditingStatus %></td>
        <td><a href="<%= Url.Action("DeleteEventPhoto", "ManageEvent", new { attachmentID = p.AttachmentID, returnUrl = ret }) %>">删除</a></td></tr>
<% } %>
</table>
<p>共 <%= Model.TotalRecords %> 张
    <input type="submit" value="删除" />
    <input type="submit" value="通过" formaction="<%= Url.Action("UpdateEventPhotoAuditingStatuses", "ManageEvent", new { auditingStatus = AuditingStatuses.Passed, returnUrl = ret }) %>" />
    <input type="submit" value="不通过" formaction="<%= Url.Action("UpdateEventPhotoAuditingStatuses", "ManageEvent", new { auditingStatus = AuditingStatuses.Fail, returnUrl = ret }) %>" /></p>
</form>
</asp:Content>
