<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Common.PagingDataSet<DalroNia.Event.EventThread>>" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Event" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
<% string ret = Request.Url.PathAndQuery; Dictionary<int, string> categories = (Dictionary<int, string>)ViewData["EventSiteCategories"]; %>
<h1>管理活动</h1>
<p>审核状态: <% foreach (AuditingStatusesForDisplay s in new AuditingStatusesForDisplay[] { AuditingStatusesForDisplay.WaitingAuditing, AuditingStatusesForDisplay.Editted, AuditingStatusesForDisplay.Passed, AuditingStatusesForDisplay.Rejected, AuditingStatusesForDisplay.All }) { %>
    <a href="<%= Url.Action("ManageEvents", "ManageEvent", new { auditingStatusForDisplay = s }) %>"><%= s %></a> <% } %></p>
<form method="post" action="<%= Url.Action("SearchEvents", "ManageEvent", new { auditingStatusForDisplay = ViewData["AuditingStatusForDisplay"] ?? AuditingStatusesForDisplay.WaitingAuditing }) %>">
    名称: <input type="text" name="EventName" value="<%= Html.Encode(Request.QueryString["Keyword"]) %>" />
    类别ID: <input type="text" name="SiteCategoryID" /> 地区: <input type="text" name="AreaCode" />
    发起人ID: <input type="text" name="UserID" /> 状态: <input type="text" name="Status" />
    排序: <select name="SortBy"><option value="0">发布时间</option><option value="1" selected="selected">编辑时间</option><option value="2">开始时间</option><option value="3">参加人数</option></select>
    <select name="SortOrder"><option value="1">降序</option><option value="0">升序</option></select>
    <input type="submit" value="搜索" />
</form>
<form method="post" action="<%= Url.Action("DeleteEvents", "ManageEvent", new { returnUrl = ret }) %>">
<table id="events">
<% foreach (EventThread e in Model.Records) { %>
    <tr><td><input type="checkbox" name="ManageEventsCheckBoxGroup" value="<%= e.EventID %>" /></td>
        <td><%= e.EventID %></td><td class="eventName"><%= Html.Encode(e.EventName) %></td><td><%= Html.Encode(categories[e.EventID]) %></td>
        <td><%= Html.Encode(e.Author) %></td><td><%= e.AuditingStatus %></td>
        <td><a href="<%= Url.Action("DeleteEvent", "ManageEvent", new { eventID = e.EventID, returnUrl = ret }) %>">删除</a></td></tr>
<% } %>
</table>
<p>共 <%= Model.TotalRecords %> 个活动
    <input type="submit" value="删除" />
    <input type="submit" value="通过" formaction="<%= Url.Action("SetEventAuditingStatus", "ManageEvent", new { isPass = true, returnUrl = ret }) %>" />
    <input type="submit" value="不通过" formaction="<%= Url.Action("SetEventAuditingStatus", "ManageEvent", new { isPass = false, returnUrl = ret }) %>" /></p>
</form>
</asp:Content>
