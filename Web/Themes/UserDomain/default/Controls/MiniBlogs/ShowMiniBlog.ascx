<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.MiniBlog.MiniBlogSection>" %>
<% if (Model != null) { %>
<p class="miniblog-section">迷你博客 <%= Model.ThreadCount %> 条, 评论 <%= Model.CommentCount %> 条<% if (Model.MostRecentThreadID > 0) { %>; 最新: <%= Model.MostRecentThreadBody %> (<%= Model.MostRecentThreadDate %>)<% } %></p>
<% } %>
