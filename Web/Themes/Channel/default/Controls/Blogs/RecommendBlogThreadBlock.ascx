<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.IList<DalroNia.Common.RecommendedItem>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<% RecommendationType type = ViewData["RecommendationType"] as RecommendationType; %>
<% if (type != null) { %><h3><%= Html.Encode(type.Name) %></h3><% } %>
<ul>
<% foreach (RecommendedItem item in Model) { %>
    <li class="recommended-thread" data-thread-id="<%= item.ItemID %>"><%= Html.Encode(item.ItemName) %></li>
<% } %>
</ul>
