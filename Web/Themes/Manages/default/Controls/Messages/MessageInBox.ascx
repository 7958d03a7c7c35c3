<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Common.PrivateMessageInboxItem>>" %>
<% if (TempData["StatusMessageContent"] != null) { %><p class="status"><%= Html.Encode(TempData["StatusMessageContent"]) %></p><% } %>
<p>未读私信：<%= ViewData["NoReadCount"] %></p>
<form method="post" action="<%= Url.Action("DeleteInBoxMessages") %>">
    <table>
        <% foreach (DalroNia.Common.PrivateMessageInboxItem item in Model.Records) { %>
        <tr>
            <td><input type="checkbox" name="MessageInBoxCheckBoxGroup" value="<%= item.ThreadID %>" /></td>
            <td><a href="<%= Url.Action("ShowMessage", new { threadID = item.ThreadID }) %>"><%= Html.Encode(item.Subject) %></a></td>
            <td><%= Html.Encode(item.Sender) %></td>
            <td><%= item.IsRead ? "已读" : "未读" %></td>
            <td><%= item.LastModified %></td>
            <td><a href="<%= Url.Action("DeleteInBoxMessage", new { threadID = item.ThreadID, pageIndex = Model.PageIndex }) %>">删除</a></td>
        </tr>
        <% } %>
    </table>
    <input type="submit" value="删除选中" />
    <input type="submit" value="标为已读" formaction="<%= Url.Action("SetMessageReadStatus", new { isread = true, pageIndex = Model.PageIndex }) %>" />
    <input type="submit" value="标为未读" formaction="<%= Url.Action("SetMessageReadStatus", new { isread = false, pageIndex = Model.PageIndex }) %>" />
</form>
<p>共 <%= Model.TotalRecords %> 条
<% for (int i = 1; i <= (Model.TotalRecords + Model.PageSize - 1) / Model.PageSize; i++) { %> <a href="<%= Url.Action("MessageInBox", new { pageIndex = i }) %>"><%= i %></a><% } %></p>
