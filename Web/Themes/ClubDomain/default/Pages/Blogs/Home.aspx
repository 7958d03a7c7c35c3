<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Club" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Html.Encode(ViewData["PageTitle"]) %></title>
</head>
<body>
    <p>
        <a href="<%= Url.Action("Home", "ClubBlog") %>">群组博客</a> |
        <a href="<%= Url.Action("ManageCommendedBlogThreads", "ClubBlog") %>">管理推荐博客</a>
    </p>
    <h2>推荐的日志</h2>
    <% Html.RenderAction("Control_ListBlogThreads", new { pageIndex = Request.QueryString["pageIndex"] }); %>
    <h2>摘要</h2>
    <% Html.RenderAction("Control_SummaryBlogThreads", new { pageIndex = Request.QueryString["pageIndex"] }); %>
    <h2>最新推荐</h2>
    <% Html.RenderAction("Control_ListBlogThreadsBlock"); %>
    <% User cu = Globals.GetCurrentUser(); if (cu != null && !cu.IsAnonymous) { %><h2>我推荐的日志</h2><% Html.RenderAction("Control_MyCommendedBlogThreads", new { userID = cu.UserID }); } %>
    <h2>站点日志</h2>
    <% Html.RenderAction("Control_SiteBlogThreads", new { sortBy = BlogThreadSortBy.StickyAndMostRecent, pageSize = 10 }); %>
</body>
</html>
