<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Gallery.Photo>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<ul>
<% foreach (Photo p in Model.Records) { if (p == null) continue; %>
    <li><a href="<%= SiteUrls.Instance().ShowPicture(Users.GetUser(p.OwnerUserID).UserName, p.ThreadID) %>"><img src="<%= SiteUrls.Instance().PictureUrl(p.ThreadID, GalleryImageType.Thumbnail) %>" alt="<%= Html.Encode(p.Subject) %>" /></a> <span class="subject"><%= Html.Encode(p.Subject) %></span> (<%= Html.Encode(p.Author) %>)</li>
<% } %>
</ul>
<p>共 <%= Model.TotalRecords %> 张, 第 <%= Model.PageIndex %> 页</p>
