<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Gallery.Photo>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<h3><%= Html.Encode(ViewData["controlTitle"]) %></h3>
<ul>
<% foreach (Photo p in Model.Records) { if (p == null) continue; %>
    <li><a href="<%= SiteUrls.Instance().ShowPicture(Users.GetUser(p.OwnerUserID).UserName, p.ThreadID) %>"><img src="<%= SiteUrls.Instance().PictureUrl(p.ThreadID, GalleryImageType.Icon) %>" alt="<%= Html.Encode(p.Subject) %>" /></a> <span class="subject"><%= Html.Encode(p.Subject) %></span> (<%= Html.Encode(p.Author) %>)</li>
<% } %>
</ul>
