<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Common.SearchResultDataSet<DalroNia.Gallery.Photo>>" %>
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
    <% PhotoFullTextQuery q = (PhotoFullTextQuery)ViewData["Query"]; %>
    <h2>搜索: <%= Html.Encode(q.Keyword) %></h2>
    <% if (Model != null) { %>
    <p>共 <span id="totalRecords"><%= Model.TotalRecords %></span> 张</p>
<ul>
<% foreach (Photo p in Model.Records) { if (p == null) continue; %>
    <li><a href="<%= SiteUrls.Instance().ShowPicture(Users.GetUser(p.OwnerUserID).UserName, p.ThreadID) %>"><img src="<%= SiteUrls.Instance().PictureUrl(p.ThreadID, GalleryImageType.Thumbnail) %>" alt="<%= Html.Encode(DalroNia.Utils.HtmlUtils.StripHtmlXmlTags(p.Subject)) %>" /></a> <span class="subject"><%= p.Subject %></span> (<%= Html.Encode(p.Author) %>)</li>
<% } %>
</ul>
    <% } %>
</body>
</html>
