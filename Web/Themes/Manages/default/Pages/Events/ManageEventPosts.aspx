<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Common.PagingDataSet<DalroNia.Event.EventPost>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Event" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
<% string ret = Request.Url.PathAndQuery; %>
<h1>管理活动留言</h1>
<p>审核状态: <% foreach (AuditingStatusesForDisplay s in new AuditingStatusesForDisplay[] { AuditingStatusesForDisplay.WaitingAuditing, AuditingStatusesForDisplay.Passed, AuditingStatusesForDisplay.Rejected, AuditingStatusesForDisplay.All }) { %>
    <a href="<%= Url.Action("ManageEventPosts", "ManageEvent", new { auditingStatusForDisplay = s }) %>"><%= s %></a> <% } %></p>
<form method="post" action="<%= Url.Action("SearchEventPosts", "ManageEvent", new { auditingStatusForDisplay = ViewData["auditingStatusForDisplay"] }) %>">
    关键字: <input type="text" name="bodyKeywords" /> 用户ID: <input type="text" name="userID" /> <input type="submit" value="搜索" />
</form>
<form method="post" action="<%= Url.Action("DeleteEventPosts", "ManageEvent", new { returnUrl = ret }) %>">
<table id="posts">
<% foreach (EventPost p in Model.Records) { %>
    <tr><td><input type="checkbox" name="CheckBoxGroup" value="<%= p.PostID %>" /></td>
        <td><%= p.PostID %></td><td class="postBody"><%= Html.Encode(p.Body) %></td><td><%= Html.Encode(p.Author) %></td><td><%= p.AuditingStatus %></td>
        <td><a href="<%= Url.Action("DeleteEventPost", "ManageEvent", new { postID = p.PostID, returnUrl = ret }) %>">删除</a></td></tr>
<% } %>
</table>
<p>共 <%= Model.TotalRecords %> 条
    <input type="submit" value="删除" />
    <input type="submit" value="通过" formaction="<%= Url.Action("UpdateEventPostAuditingStatuses", "ManageEvent", new { auditingStatus = AuditingStatuses.Passed, returnUrl = ret }) %>" />
    <input type="submit" value="不通过" formaction="<%= Url.Action("UpdateEventPostAuditingStatuses", "ManageEvent", new { auditingStatus = AuditingStatuses.Fail, returnUrl = ret }) %>" /></p>
</form>
</asp:Content>
