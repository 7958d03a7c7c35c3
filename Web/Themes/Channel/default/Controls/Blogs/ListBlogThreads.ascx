<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Blog.BlogThread>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<ul>
<% foreach (BlogThread thread in Model.Records) { %>
    <li class="blog-thread" data-thread-id="<%= thread.ThreadID %>"><%= Html.Encode(thread.Subject) %> - <%= Html.Encode(thread.Author) %>
        (<a href="<%= Url.Action("Control_ListRatingUsers", "ChannelBlog", new { itemID = thread.ThreadID }) %>">评分用户</a>)</li>
<% } %>
</ul>
<p>共 <%= Model.TotalRecords %> 篇</p>
