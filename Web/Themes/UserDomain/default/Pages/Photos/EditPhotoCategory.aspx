<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Application.UserCategory>" %>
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
    <h1>编辑相簿</h1>
    <form method="post" action="<%= Url.Action("UpdatePhotoCategory", "Photo", new { userDomainName = u, categoryID = Model.CategoryID }) %>">
        <p>名称: <input type="text" name="CategoryName" value="<%= Html.Encode(Model.CategoryName) %>" /></p>
        <p>排序: <input type="text" name="userCategoryOrder" value="<%= Model.DisplayOrder %>" /></p>
        <p>描述: <textarea name="Description"><%= Html.Encode(Model.Description) %></textarea></p>
        <p>封面: <select name="photosDropdownList"><option value="0">无</option>
        <% foreach (Photo p in ((PagingDataSet<Photo>)ViewData["categoryPhotos"]).Records) { %><option value="<%= p.ThreadID %>"<%= p.ThreadID == Model.FeaturedItemID ? " selected=\"selected\"" : "" %>><%= Html.Encode(p.Subject) %></option><% } %>
        </select></p>
        <p><input type="submit" value="保存" /></p>
    </form>
    <p><a href="<%= Url.Action("DeletePhotoCategory", "Photo", new { userDomainName = u, categoryID = Model.CategoryID }) %>">删除相簿</a></p>
</body>
</html>
