<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Html.Encode(ViewData["PageTitle"]) %></title>
</head>
<body>
    <% if (TempData["StatusMessageContent"] != null) { %><p class="status"><%= Html.Encode(TempData["StatusMessageContent"]) %></p><% } %>
    <p><a href="<%= Url.Action("Home", "ChannelPhoto") %>">相册频道</a> <a href="<%= Url.Action("PhotoTagMap", "ChannelPhoto") %>">标签地图</a>
    <a href="<%= Url.Action("ListPhotosByCategory", "ChannelPhoto") %>">分类</a> <a href="<%= Url.Action("GalleryRanks", "ChannelPhoto") %>">排行</a></p>
    <form method="post" action="<%= Url.Action("Search", "ChannelPhoto") %>"><input type="text" name="Keyword" /><input type="submit" value="搜索图片" /></form>
    <% Html.RenderAction("Control_ListSiteCategoriesBlock", "ChannelPhoto", new { categoryID = ViewData["categoryID"] }); %>
    <% Html.RenderAction("Control_ListPhotosByCategory", "ChannelPhoto", new { categoryID = ViewData["categoryID"], sortBy = ViewData["sortBy"], pageIndex = Request.QueryString["pageIndex"] }); %>
</body>
</html>
