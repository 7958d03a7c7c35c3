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
    <form method="get" action="<%= Url.Action("Control_SendMessage") %>">
        <p>写私信给（用户名）：<input type="text" name="toUserName" /> <input type="submit" value="写私信" /></p>
    </form>
    <% Html.RenderAction("Control_MessageOutBox", new { pageIndex = ViewData["PageIndex"] }); %>
</body>
</html>
