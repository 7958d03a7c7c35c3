<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<DalroNia.Application.SiteTag>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<ul class="siteTags">
    <% foreach (SiteTag tag in Model) { %>
    <li><a href="<%= Url.Action("ListBookmarksByTag", "ChannelBookmark", new { tagName = tag.TagName }) %>"><%= Html.Encode(tag.TagName) %></a></li>
    <% } %>
</ul>
