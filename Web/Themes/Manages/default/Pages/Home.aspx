<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Common.User>" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Html.Encode(ViewData["PageTitle"]) %></title>
</head>
<body>
    <h1>后台管理</h1>
    <p>管理员：<%= Html.Encode(Model.DisplayName) %></p>
</body>
</html>
