<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Common.User>" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Html.Encode(ViewData["PageTitle"]) %></title>
</head>
<body>
    <h1><%= Html.Encode(Model.DisplayName) %></h1>
    <p>用户名：<%= Html.Encode(Model.UserName) %></p>
</body>
</html>
