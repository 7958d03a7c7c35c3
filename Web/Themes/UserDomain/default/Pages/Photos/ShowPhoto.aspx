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
    <% Photo p = (Photo)ViewData["currentPhoto"]; User cu = ViewData["currentUser"] as User; %>
    <h1 id="subject"><%= Html.Encode(p.Subject) %></h1>
    <p><img src="<%= SiteUrls.Instance().PictureUrl(p.ThreadID, GalleryImageType.Details) %>" alt="<%= Html.Encode(p.Subject) %>" /></p>
    <div id="body"><%= p.Body %></div>
    <p>作者: <%= Html.Encode(p.Author) %> | 浏览: <span id="hitTimes"><%= p.HitTimes %></span> | 评论: <%= p.CommentCount %> | 评分: <span id="ratingSum"><%= p.RatingSum %></span>/<span id="totalRatings"><%= p.TotalRatings %></span>
    | 精华: <%= p.IsEssential %> | 置顶: <%= p.SpecialOrder %> | 已推荐: <%= ViewData["isRecommended"] %></p>
    <p>标签: <% foreach (DalroNia.Application.UserTag t in p.UserTags) { %><a href="<%= Url.Action("ListPhotosByTag", "Photo", new { userDomainName = u, tagName = t.TagName }) %>"><%= Html.Encode(t.TagName) %></a> <% } %></p>
    <p>
        <a href="<%= Url.Action("ShowSizesPhoto", "Photo", new { userDomainName = u, threadID = p.ThreadID }) %>">不同尺寸</a>
        <a href="<%= Url.Action("ShowPhotoExif", "Photo", new { userDomainName = u, threadID = p.ThreadID }) %>">EXIF</a>
        <a href="<%= Url.Action("SlideShowPhotos", "Photo", new { userDomainName = u }) %>">幻灯片</a>
        <a href="<%= Url.Action("EditPhoto", "Photo", new { userDomainName = u, threadID = p.ThreadID }) %>">编辑</a>
        <a href="<%= Url.Action("DeletePhoto", "Photo", new { userDomainName = u, threadID = p.ThreadID }) %>">删除</a>
    </p>
    <p>评分: <% for (int i = 1; i <= 5; i++) { %><a href="<%= Url.Action("Rate", "ChannelPhoto", new { itemID = p.ThreadID, value = i }) %>"><%= i %></a> <% } %></p>
    <% if (cu != null && cu.IsContentAdministrator) { %>
    <p>
        <a href="<%= Url.Action("SetEssential", "Photo", new { userDomainName = u, threadID = p.ThreadID }) %>">设为精华</a>
        <a href="<%= Url.Action("CancelEssential", "Photo", new { userDomainName = u, threadID = p.ThreadID }) %>">取消精华</a>
        <a href="<%= Url.Action("SetTop", "Photo", new { userDomainName = u, threadID = p.ThreadID }) %>">置顶</a>
        <a href="<%= Url.Action("CancelTop", "Photo", new { userDomainName = u, threadID = p.ThreadID }) %>">取消置顶</a>
        <a href="<%= Url.Action("SetFeature", "Photo", new { userDomainName = u, threadID = p.ThreadID }) %>">设为封面</a>
    </p>
    <% } %>
    <% if (cu != null && !cu.IsAnonymous) Html.RenderAction("Control_ListCurrentUserClubs", "Photo", new { userDomainName = u, threadID = p.ThreadID }); %>
    <% Html.RenderAction("Control_PhotoComments", "Photo", new { userDomainName = u, threadID = p.ThreadID, pageIndex = Request.QueryString["pageIndex"] }); %>
</body>
</html>
