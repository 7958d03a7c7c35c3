<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Gallery.Photo>" %>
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
    <h1>编辑图片</h1>
    <p><%= Html.Encode(ViewData["restrictIllustration"]) %></p>
    <% string tags = ""; if (Model.ThreadID > 0) foreach (DalroNia.Application.UserTag t in Model.UserTags) tags += t.TagName + ","; %>
    <% if (Model.ThreadID > 0) { %><p><img src="<%= SiteUrls.Instance().PictureUrl(Model.ThreadID, GalleryImageType.Thumbnail) %>" alt="" /></p><% } %>
    <form method="post" enctype="multipart/form-data" action="<%= Url.Action("UpdatePhoto", "Photo", new { userDomainName = u, threadID = Model.ThreadID }) %>">
        <p>图片文件: <input type="file" name="photoFile" /></p>
        <p>标题: <input type="text" name="PhotoName" value="<%= Html.Encode(Model.Subject) %>" /></p>
        <p>描述: <textarea name="PhotoDescription"><%= Html.Encode(Model.Body) %></textarea></p>
        <p>相簿: <% Html.RenderAction("Control_GalleryCategoryDropdownList", "Photo", new { userDomainName = u, currentCategoryID = Model.UserCategoryID, controlName = "photoUserCategoryDDL", cssClass = "" }); %></p>
        <p>站点分类ID: <input type="text" name="photoSiteCategoryDDL" value="<%= Model.SiteCategoryID %>" /></p>
        <p>公开: <select name="IsPublic"><option value="true">是</option><option value="false"<%= Model.IsPublic ? "" : " selected=\"selected\"" %>>否</option></select></p>
        <p>标签(逗号分隔): <input type="text" name="userTags" value="<%= Html.Encode(tags) %>" /></p>
        <p>设为相簿封面: <input type="checkbox" name="IsFeature" value="true" /></p>
        <p>推荐到圈子: <% Html.RenderAction("Control_ListMyClubs", "Photo", new { userDomainName = u, threadID = Model.ThreadID, controlName = "commendToMyClubs" }); %></p>
        <p><input type="submit" value="保存" /></p>
    </form>
</body>
</html>
