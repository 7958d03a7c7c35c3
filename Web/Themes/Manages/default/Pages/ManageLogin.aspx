<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Html.Encode(ViewData["PageTitle"]) %></title>
</head>
<body>
    <h1>后台登录</h1>
    <p class="error"><%= Html.Encode(ViewData["Message"]) %></p>
    <form method="post" action="<%= Html.Encode(Request.RawUrl) %>">
        <input type="hidden" name="returnUrl" value="<%= Html.Encode(ViewData["ReturnUrl"]) %>" />
        <p>用户名：<input type="text" name="userName" /></p>
        <p>密码：<input type="password" name="password" /></p>
        <p><input type="submit" value="登录" /></p>
    </form>
</body>
</html>
