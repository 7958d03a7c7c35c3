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
    <h1>全部相簿</h1>
    <% Html.RenderAction("Control_ListAllPhotoCategories", "Photo", new { userDomainName = u }); %>
    <% User cu = Globals.GetCurrentUser(); if (cu != null && (cu.UserID == ((User)ViewData["currentDomainUser"]).UserID || cu.IsContentAdministrator)) Html.RenderAction("Control_NewPhotoUserCategory", "Photo", new { userDomainName = u }); %>
</body>
</html>
