<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.MiniBlog.MiniBlogComment>>" %>
<%@ Import Namespace="DalroNia.MiniBlog" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; int threadID = (int)ViewData["ThreadID"]; int count = (int)ViewData["miniBlogActiveCount"]; %>
<% if ((bool)ViewData["isDeleted"]) { %><p>该迷你博客已删除</p><% } else { %>
<ul class="comments">
<% foreach (MiniBlogComment c in Model.Records) { %>
    <li id="comment-<%= c.CommentID %>"><%= Html.Encode(c.Author) %>: <span class="body"><%= c.Body %></span>
        <a href="<%= Url.Action("DeleteMiniBlogCommentInActive", "MiniBlog", new { userDomainName = u, threadID = threadID, commentID = c.CommentID, miniBlogActiveCount = count }) %>">删除</a></li>
<% } %>
</ul>
<form method="post" action="<%= Url.Action("CreateMiniBlogCommentInActive", "MiniBlog", new { userDomainName = u, threadID = threadID, miniBlogActiveCount = count }) %>">
    <input type="text" name="miniBlogCommentBody" /> <input type="submit" value="评论" />
</form>
<% } %>
