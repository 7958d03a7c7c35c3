<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.Dictionary<string, System.Collections.Generic.KeyValuePair<int, DalroNia.Application.SiteTag>>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<% foreach (var item in Model) { %>
    <a class="tag-level-<%= item.Value.Key %>" href="<%= Url.Action("ListBlogThreadsByTag", "ChannelBlog", new { tagName = item.Key }) %>"><%= Html.Encode(item.Key) %></a>
<% } %>
