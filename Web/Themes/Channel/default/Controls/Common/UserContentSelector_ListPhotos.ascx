<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<DalroNia.Gallery.Photo>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<ul>
<% foreach (DalroNia.Application.UserCategory c in (System.Collections.Generic.IList<DalroNia.Application.UserCategory>)ViewData["userCategories"]) { %>
    <li><a href="<%= Url.Action("UserContentSelector_ListPhotos", "ChannelPhoto", new { categoryID = c.CategoryID }) %>"><%= Html.Encode(c.CategoryName) %></a></li>
<% } %>
</ul>
<ul>
<% foreach (Photo p in Model) { %>
    <li><img src="<%= SiteUrls.Instance().PictureUrl(p.ThreadID, GalleryImageType.Icon) %>" alt="<%= Html.Encode(p.Subject) %>" title="<%= SiteUrls.Instance().PictureUrl(p.ThreadID, GalleryImageType.Details) %>" /></li>
<% } %>
</ul>
