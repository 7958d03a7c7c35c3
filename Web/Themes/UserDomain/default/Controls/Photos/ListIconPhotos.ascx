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
<p>共 <%= Model.TotalRecords %> 张, 第 <%= Model.PageIndex %> 页
<% if (Model.PageIndex > 1) { %><a href="<%= Url.Action(ViewContext.RouteData.Values["action"].ToString(), new { pageIndex = Model.PageIndex - 1 }) %>">上一页</a><% } %>
<% if (Model.PageIndex * Model.PageSize < Model.TotalRecords) { %><a href="<%= Url.Action(ViewContext.RouteData.Values["action"].ToString(), new { pageIndex = Model.PageIndex + 1 }) %>">下一页</a><% } %></p>
