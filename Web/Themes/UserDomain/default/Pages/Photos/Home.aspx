<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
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
    <h1><%= Html.Encode(ViewData["PageTitle"]) %></h1>
    <% Html.RenderAction("Control_GalleryMenu", "Photo", new { userDomainName = u }); %>
    <% Html.RenderAction("Control_ListThumbnailPhotos", "Photo", new { userDomainName = u, pageIndex = Request.QueryString["pageIndex"] }); %>
    <% Html.RenderAction("Control_ListPhotoCategoriesBlock", "Photo", new { userDomainName = u }); %>
    <% Html.RenderAction("Control_ListPhotoUserTags", "Photo", new { userDomainName = u }); %>
    <form method="post" action="<%= Url.Action("Search", "Photo", new { userDomainName = u }) %>"><input type="text" name="Keyword" /><input type="submit" value="搜索" /></form>
</body>
</html>
