<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.IList<DalroNia.Blog.BlogThread>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<% if ((bool)ViewData["isShow"]) { %>
<ul>
<% foreach (BlogThread thread in Model) { %>
    <li class="blog-thread" data-thread-id="<%= thread.ThreadID %>"><%= Html.Encode(thread.Subject) %> - <%= Html.Encode(thread.Author) %></li>
<% } %>
</ul>
<% } %>
