<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.IList<DalroNia.Blog.BlogThread>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<h3>推荐</h3>
<ul>
<% foreach (BlogThread thread in (System.Collections.Generic.IList<BlogThread>)ViewData["commendBlogThreads"]) { %>
    <li class="recommended-thread" data-thread-id="<%= thread.ThreadID %>"><%= Html.Encode(thread.Subject) %></li>
<% } %>
</ul>
<h3>置顶</h3>
<ul>
<% foreach (BlogThread thread in Model) { %>
    <li class="blog-thread" data-thread-id="<%= thread.ThreadID %>"><%= Html.Encode(thread.Subject) %> - <%= Html.Encode(thread.Author) %></li>
<% } %>
</ul>
