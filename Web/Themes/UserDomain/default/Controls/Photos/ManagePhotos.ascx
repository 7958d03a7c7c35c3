<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Gallery.Photo>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; %>
<form method="post" action="<%= Url.Action("DeletePhotos", "Photo", new { userDomainName = u }) %>">
<table>
<% foreach (Photo p in Model.Records) { %>
    <tr>
        <td><input type="checkbox" name="PhotoCheckBoxGroup" value="<%= p.ThreadID %>" /></td>
        <td><a href="<%= Url.Action("ShowPhoto", "Photo", new { userDomainName = u, threadID = p.ThreadID }) %>"><img src="<%= SiteUrls.Instance().PictureUrl(p.ThreadID, GalleryImageType.Icon) %>" alt="<%= Html.Encode(p.Subject) %>" /></a> <%= Html.Encode(p.Subject) %></td>
        <td><% foreach (DalroNia.Application.UserTag t in p.UserTags) { %><%= Html.Encode(t.TagName) %> <% } %></td>
        <td><a href="<%= Url.Action("EditPhoto", "Photo", new { userDomainName = u, threadID = p.ThreadID }) %>">编辑</a>
            <a href="<%= Url.Action("DeletePhoto", "Photo", new { userDomainName = u, threadID = p.ThreadID }) %>">删除</a></td>
    </tr>
<% } %>
</table>
<p>共 <%= Model.TotalRecords %> 张 <input type="submit" value="删除选中的图片" /></p>
</form>
