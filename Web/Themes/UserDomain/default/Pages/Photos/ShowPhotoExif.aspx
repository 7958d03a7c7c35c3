<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<System.Collections.Generic.List<MiroVel.ImageMetadata.Tag>>" %>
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
    <% Photo p = (Photo)ViewData["currentPhoto"]; %>
    <h1><%= Html.Encode(p.Subject) %> 的 EXIF</h1>
    <table id="exif">
    <% foreach (MiroVel.ImageMetadata.Tag t in Model) { %>
        <tr><th><%= Html.Encode(t.GetTagName()) %></th><td><%= Html.Encode(t.GetDescription()) %></td></tr>
    <% } %>
    </table>
</body>
</html>
