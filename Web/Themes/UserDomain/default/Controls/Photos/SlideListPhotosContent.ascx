<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Gallery.Photo>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; %>
<ul>
<% foreach (Photo p in Model.Records) { %>
    <li><a href="<%= Url.Action("ShowPhoto", "Photo", new { userDomainName = u, threadID = p.ThreadID }) %>"><img src="<%= SiteUrls.Instance().PictureUrl(p.ThreadID, GalleryImageType.Icon) %>" alt="<%= Html.Encode(p.Subject) %>" /></a> <%= Html.Encode(p.Subject) %></li>
<% } %>
</ul>
