<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.MiniBlog.MiniBlogThread>>" %>
<%@ Import Namespace="DalroNia.MiniBlog" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; %>
<% if (Model != null) { %>
<p>共 <%= Model.TotalRecords %> 条</p>
<ul>
<% foreach (MiniBlogThread t in Model.Records) { %>
    <li id="thread-<%= t.ThreadID %>"><%= Html.Encode(t.Author) %>: <span class="body"><%= t.Body %></span> (<%= t.DateCreated %>, 评论 <%= t.ReplyCount %>)
        <a href="<%= Url.Action("DeleteMiniBlogThread", "MiniBlog", new { userDomainName = u, threadID = t.ThreadID }) %>">删除</a>
        <% Html.RenderAction("Control_ListMiniBlogThreadComments", "MiniBlog", new { userDomainName = u, threadID = t.ThreadID }); %>
    </li>
<% } %>
</ul>
<% for (int i = 1; Model.PageSize > 0 && i <= (Model.TotalRecords + Model.PageSize - 1) / Model.PageSize; i++) { %>
    <a href="?pageIndex=<%= i %>"><%= i %></a>
<% } %>
<% } %>
