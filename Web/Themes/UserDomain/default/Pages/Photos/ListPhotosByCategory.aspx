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
    <% Html.RenderAction("Control_GalleryMenu", "Photo", new { userDomainName = u }); %>
    <% DalroNia.Application.UserCategory c = ViewData["currentCategory"] as DalroNia.Application.UserCategory; %>
    <h2>相簿: <%= c == null ? "" : Html.Encode(c.CategoryName) %></h2>
    <% int cid = c == null ? 0 : c.CategoryID; %>
    <% if (c != null) Html.RenderAction("Control_GalleryCategoryAction", "Photo", new { userDomainName = u, categoryID = cid }); %>
    <% Html.RenderAction("Control_ListThumbnailPhotos", "Photo", new { userDomainName = u, categoryID = cid, pageIndex = Request.QueryString["pageIndex"] }); %>
</body>
</html>
