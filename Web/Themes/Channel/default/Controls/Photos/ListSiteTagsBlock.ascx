<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Application.SiteTag>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<h3><%= Html.Encode(ViewData["controlTitle"]) %></h3>
<ul>
<% foreach (DalroNia.Application.SiteTag t in Model.Records) { %>
    <li><a href="<%= Url.Action("ListPhotosByTag", "ChannelPhoto", new { tagName = t.TagName }) %>"><%= Html.Encode(t.TagName) %></a></li>
<% } %>
</ul>
