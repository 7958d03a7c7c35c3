<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Gallery.Photo>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Html.Encode(ViewData["PageTitle"]) %></title>
</head>
<body>
    <% if (TempData["StatusMessageContent"] != null) { %><p class="status"><%= Html.Encode(TempData["StatusMessageContent"]) %></p><% } %>
    <% Html.RenderAction("Control_GalleryMenu", "Photo", new { userDomainName = u }); %>
    <% GalleryImageType size = (GalleryImageType)ViewData["GalleryImageType"]; %>
    <h1><%= Html.Encode(Model.Subject) %></h1>
    <p><% foreach (GalleryImageType t in new GalleryImageType[] { GalleryImageType.Icon, GalleryImageType.Thumbnail, GalleryImageType.SecondaryThumbnail, GalleryImageType.Slideshow, GalleryImageType.Details, GalleryImageType.Large, GalleryImageType.Original, GalleryImageType.ChannelSlideshow }) { %>
        <a href="<%= Url.Action("ShowSizesPhoto", "Photo", new { userDomainName = u, threadID = Model.ThreadID, galleryImageType = t }) %>"><%= t %></a>
    <% } %></p>
    <p><img src="<%= SiteUrls.Instance().PictureUrl(Model.ThreadID, size) %>" alt="<%= Html.Encode(Model.Subject) %>" /></p>
</body>
</html>
