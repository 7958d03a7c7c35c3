<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Common.PagingDataSet<DalroNia.Gallery.Photo>>" %>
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
    <h1>设置图片标题</h1>
    <form method="post" action="<%= Url.Action("UpdatePhotos", "Photo", new { userDomainName = u, photoIDs = ViewData["editPhotoIDs"] }) %>">
    <% foreach (Photo p in Model.Records) { %>
        <p><img src="<%= SiteUrls.Instance().PictureUrl(p.ThreadID, GalleryImageType.Icon) %>" alt="" />
        标题: <input type="text" name="subject<%= p.ThreadID %>" value="<%= Html.Encode(p.Subject) %>" />
        描述: <input type="text" name="body<%= p.ThreadID %>" value="<%= Html.Encode(p.Body) %>" />
        封面: <input type="radio" name="categoryFeatureItemID" value="<%= p.ThreadID %>" /></p>
    <% } %>
        <p><input type="submit" value="保存" /></p>
    </form>
</body>
</html>
