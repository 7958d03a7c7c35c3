<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.MiniBlog.MiniBlogComment>>" %>
<%@ Import Namespace="DalroNia.MiniBlog" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; int threadID = (int)ViewData["ThreadID"]; %>
<ul class="comments">
<% if (Model != null) foreach (MiniBlogComment c in Model.Records) { %>
    <li id="comment-<%= c.CommentID %>"><%= Html.Encode(c.Author) %>: <span class="body"><%= c.Body %></span>
        <a href="<%= Url.Action("DeleteMiniBlogComment", "MiniBlog", new { userDomainName = u, threadID = threadID, commentID = c.CommentID }) %>">删除</a></li>
<% } %>
</ul>
<form method="post" action="<%= Url.Action("CreateMiniBlogComment", "MiniBlog", new { userDomainName = u, threadID = threadID }) %>">
    <input type="text" name="miniBlogCommentBody" /> <input type="submit" value="评论" />
</form>
