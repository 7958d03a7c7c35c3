<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Common.PrivateMessageOutboxItem>>" %>
<% if (TempData["StatusMessageContent"] != null) { %><p class="status"><%= Html.Encode(TempData["StatusMessageContent"]) %></p><% } %>
<form method="post" action="<%= Url.Action("DeleteOutBoxMessages") %>">
    <table>
        <% foreach (DalroNia.Common.PrivateMessageOutboxItem item in Model.Records) { %>
        <tr>
            <td><input type="checkbox" name="MessageOutBoxCheckBoxGroup" value="<%= item.ThreadID %>" /></td>
            <td><a href="<%= Url.Action("ShowMessage", new { threadID = item.ThreadID }) %>"><%= Html.Encode(item.Subject) %></a></td>
            <td><%= Html.Encode(item.Receiver) %></td>
            <td><%= item.LastModified %></td>
            <td><a href="<%= Url.Action("DeleteOutBoxMessage", new { threadID = item.ThreadID, pageIndex = Model.PageIndex }) %>">删除</a></td>
        </tr>
        <% } %>
    </table>
    <input type="submit" value="删除选中" />
</form>
<p>共 <%= Model.TotalRecords %> 条
<% for (int i = 1; i <= (Model.TotalRecords + Model.PageSize - 1) / Model.PageSize; i++) { %> <a href="<%= Url.Action("MessageOutBox", new { pageIndex = i }) %>"><%= i %></a><% } %></p>
