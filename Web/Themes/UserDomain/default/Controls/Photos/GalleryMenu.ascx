<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.String>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; %>
<p class="galleryMenu">
    <a href="<%= Url.Action("Home", "Photo", new { userDomainName = Model }) %>">相册首页</a>
    <a href="<%= Url.Action("ListIconPhotos", "Photo", new { userDomainName = Model }) %>">全部图片</a>
    <a href="<%= Url.Action("ListAllPhotoCategories", "Photo", new { userDomainName = Model }) %>">相簿</a>
    <a href="<%= Url.Action("SlideShowPhotos", "Photo", new { userDomainName = Model }) %>">幻灯片</a>
    <% if ((bool)ViewData["isManager"]) { %>
    <a href="<%= Url.Action("UploadPhotos", "Photo", new { userDomainName = Model }) %>">上传图片</a>
    <a href="<%= Url.Action("ManagePhotos", "Photo", new { userDomainName = Model }) %>">管理图片</a>
    <a href="<%= Url.Action("ManagePhotoComments", "Photo", new { userDomainName = Model }) %>">管理评论</a>
    <a href="<%= Url.Action("ManagePhotoUserTags", "Photo", new { userDomainName = Model }) %>">管理标签</a>
    <a href="<%= Url.Action("ManageGallerySettings", "Photo", new { userDomainName = Model }) %>">相册设置</a>
    <% } %>
</p>
