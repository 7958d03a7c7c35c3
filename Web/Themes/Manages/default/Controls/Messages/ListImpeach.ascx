<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Common.ImpeachReport>>" %>
<% string sortBy = ViewData["sortBy"] == null ? string.Empty : ViewData["sortBy"].ToString(); %>
<form method="post" action="<%= Url.Action("ListImpeachSortBy") %>">
    <select name="impeachReportOrderBy">
        <option value="">按举报时间</option>
        <option value="True"<%= sortBy == "True" ? " selected=\"selected\"" : "" %>>已处理在前</option>
        <option value="False"<%= sortBy == "False" ? " selected=\"selected\"" : "" %>>未处理在前</option>
    </select>
    <input type="submit" value="排序" />
</form>
<form method="post" action="<%= Url.Action("DeleteImpeachReports", new { pageIndex = Model.PageIndex }) %>">
    <input type="hidden" name="impeachReportOrderBy" value="<%= sortBy %>" />
    <table>
        <% foreach (DalroNia.Common.ImpeachReport report in Model.Records) { %>
        <tr>
            <td><input type="checkbox" name="impeachReportCheckBoxGroup" value="<%= report.ReportID %>" /></td>
            <td><a href="<%= Url.Action("Control_ShowImpeach", new { originalUrl = report.OriginalUrl, remark = report.Remark }) %>"><%= Html.Encode(report.OriginalUrl) %></a></td>
            <td><%= Html.Encode(report.Reporter) %></td>
            <td><%= report.DateCreated %></td>
            <td><%= report.IsCompleted ? "已处理" : "未处理" %></td>
            <td><a href="<%= Url.Action("UpdateImpeachReportStatus", new { reportID = report.ReportID, newCompletedStatus = !report.IsCompleted, pageIndex = Model.PageIndex, sortBy = sortBy }) %>"><%= report.IsCompleted ? "标为未处理" : "标为已处理" %></a></td>
            <td><a href="<%= Url.Action("DeleteImpeachReport", new { reportID = report.ReportID, pageIndex = Model.PageIndex, sortBy = sortBy }) %>">删除</a></td>
        </tr>
        <% } %>
    </table>
    <input type="submit" value="删除选中" />
    <input type="submit" value="标为已处理" formaction="<%= Url.Action("UpdateImpeachReportStatuses", new { newCompletedStatus = true, pageIndex = Model.PageIndex }) %>" />
</form>
<p>共 <%= Model.TotalRecords %> 条
<% for (int i = 1; i <= (Model.TotalRecords + Model.PageSize - 1) / Model.PageSize; i++) { %> <a href="<%= Url.Action("ManageImpeaches", new { sortBy = sortBy, pageIndex = i }) %>"><%= i %></a><% } %></p>
