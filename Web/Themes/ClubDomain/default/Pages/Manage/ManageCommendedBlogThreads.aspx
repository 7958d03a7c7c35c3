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
    <% Html.RenderAction("Control_ManageCommendedBlogThreads"); %>
</body>
</html>
