<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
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
        <a href="<%= Url.Action("Home", "ClubBookmark") %>">群组网摘</a> |
        <a href="<%= Url.Action("MyRecommendedBookmarks", "ClubBookmark") %>">我推荐的网摘</a> |
        <a href="<%= Url.Action("ManageCommendedBookmarks", "ClubBookmark") %>">管理推荐网摘</a>
    </p>

    <% Html.RenderAction("Control_ListBookmarks", new { isMyRecommended = false, pageIndex = Request.QueryString["pageIndex"] }); %>

</body>
</html>
