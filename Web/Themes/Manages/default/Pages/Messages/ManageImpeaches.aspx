<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Html.Encode(ViewData["PageTitle"]) %></title>
</head>
<body>
    <p>
        <a href="<%= Url.Action("MessageInBox") %>">客服收件箱</a> |
        <a href="<%= Url.Action("MessageOutBox") %>">客服发件箱</a> |
        <a href="<%= Url.Action("ManageImpeaches") %>">举报管理</a> |
        <a href="<%= Url.Action("MassSystemMessage") %>">群发消息</a>
    </p>
    <% Html.RenderAction("Control_ListImpeach", new { sortBy = Request.QueryString["sortBy"], pageIndex = Request.QueryString["pageIndex"] }); %>
</body>
</html>
