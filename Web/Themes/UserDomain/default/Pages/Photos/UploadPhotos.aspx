<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Common.User>" %>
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
    <h1>上传图片</h1>
    <p><%= Html.Encode(ViewData["uploadPhotoTypes"]) %></p>
    <form method="post" enctype="multipart/form-data" action="<%= Url.Action("UpdatePhoto", "Photo", new { userDomainName = u, threadID = 0 }) %>">
        <p>图片文件: <input type="file" name="photoFile" /></p>
        <p>标题: <input type="text" name="PhotoName" value="<%= Html.Encode("") %>" /></p>
        <p>描述: <textarea name="PhotoDescription"><%= Html.Encode("") %></textarea></p>
        <p>相簿: <% Html.RenderAction("Control_GalleryCategoryDropdownList", "Photo", new { userDomainName = u, currentCategoryID = 0, controlName = "photoUserCategoryDDL", cssClass = "" }); %></p>
        <p>站点分类ID: <input type="text" name="photoSiteCategoryDDL" value="0" /></p>
        <p>公开: <select name="IsPublic"><option value="true">是</option><option value="false">否</option></select></p>
        <p>标签(逗号分隔): <input type="text" name="userTags" value="" /></p>
        <p>设为相簿封面: <input type="checkbox" name="IsFeature" value="true" /></p>
        <p>推荐到圈子: <% Html.RenderAction("Control_ListMyClubs", "Photo", new { userDomainName = u, threadID = 0, controlName = "commendToMyClubs" }); %></p>
        <p><input type="submit" value="保存" /></p>
    </form>
    <h2>批量上传</h2>
    <form method="post" enctype="multipart/form-data" action="<%= Url.Content("~/Services/Gallery/UploadPhotos.ashx") %>">
        <input type="hidden" name="associateID" value="<%= Model.UserID %>" />
        <p>图片文件: <input type="file" name="Filedata" /></p>
        <p>相簿: <% Html.RenderAction("Control_GalleryCategoryDropdownList", "Photo", new { userDomainName = u, currentCategoryID = 0, controlName = "photoUserCategoryDDL", cssClass = "" }); %></p>
        <p>站点分类ID: <input type="text" name="photoSiteCategoryDDL" value="0" /></p>
        <p>公开: <select name="ynPublic"><option value="true">是</option><option value="false">否</option></select> 密码: <input type="text" name="passWord" /></p>
        <p>标签(逗号分隔): <input type="text" name="userTags" /></p>
        <p>推荐到圈子: <% Html.RenderAction("Control_ListMyClubs", "Photo", new { userDomainName = u, controlName = "clubCommendCheckBox" }); %></p>
        <p><input type="submit" value="上传" /></p>
    </form>
    <p><a href="<%= Url.Action("EditPhotos", "Photo", new { userDomainName = u, photoCount = 10 }) %>">为刚上传的图片设置标题</a></p>
</body>
</html>
