<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Gallery.PhotoSection>" %>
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
    <h1>相册设置</h1>
    <form method="post" action="<%= Url.Action("UpdateGallerySettings", "Photo", new { userDomainName = u }) %>">
        <p>相册名称: <input type="text" name="GalleryName" value="<%= Html.Encode(Model.SectionName) %>" /></p>
        <p>描述: <textarea name="Description"><%= Html.Encode(Model.Description) %></textarea></p>
        <p>允许评论: <select name="EnableComment"><option value="true">是</option><option value="false"<%= Model.EnableComments ? "" : " selected=\"selected\"" %>>否</option></select></p>
        <p>允许匿名评论: <select name="EnableAnonymousComment"><option value="true">是</option><option value="false"<%= Model.EnableAnonymousPosting ? "" : " selected=\"selected\"" %>>否</option></select></p>
        <p>评论需批准: <select name="ModerateComments"><option value="false">否</option><option value="true"<%= Model.ModerateComments ? " selected=\"selected\"" : "" %>>是</option></select></p>
        <p><input type="submit" value="保存" /></p>
    </form>
</body>
</html>
