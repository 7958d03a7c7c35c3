<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<DalroNia.Common.RecommendedItem>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<ul class="commend">
    <% foreach (RecommendedItem item in Model) { %>
    <li><a href="<%= SiteUrls.Instance().ShowBookmark(item.ItemID) %>"><%= Html.Encode(item.ItemName) %></a></li>
    <% } %>
</ul>
