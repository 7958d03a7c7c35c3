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
    <h2>推荐图片</h2>
<ul>
<% foreach (Photo p in (System.Collections.Generic.IList<Photo>)ViewData["recommendPhotos"]) { if (p == null) continue; %>
    <li><a href="<%= SiteUrls.Instance().ShowPicture(Users.GetUser(p.OwnerUserID).UserName, p.ThreadID) %>"><img src="<%= SiteUrls.Instance().PictureUrl(p.ThreadID, GalleryImageType.SecondaryThumbnail) %>" alt="<%= Html.Encode(p.Subject) %>" /></a> <span class="subject"><%= Html.Encode(p.Subject) %></span> (<%= Html.Encode(p.Author) %>)</li>
<% } %>
</ul>
    <% Html.RenderAction("Control_ListStickyPhotosBlock", "ChannelPhoto", new { pageSize = 10 }); %>
    <% Html.RenderAction("Control_ListPhotosBlock", "ChannelPhoto", new { pageSize = 10, sortBy = PhotoSortBy.MostRecent, controlTitle = "最新图片" }); %>
    <% Html.RenderAction("Control_ListGalleriesBlock", "ChannelPhoto", new { pageSize = 10, sortBy = SortGalleriesBy.HitTimes, controlTitle = "热门相册" }); %>
    <% Html.RenderAction("Control_ListSiteTagsBlock", "ChannelPhoto", new { pageSize = 20, sortBy = DalroNia.Application.SiteTagsSortBy.Items, controlTitle = "热门标签" }); %>
    <% Html.RenderAction("Control_ListSiteCategoriesBlock", "ChannelPhoto"); %>
</body>
</html>
