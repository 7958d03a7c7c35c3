<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Gallery.Photo>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% string ret = Request.Url.PathAndQuery; %>
<form method="post" id="galleriesForm" action="<%= Url.Action("DeleteGalleries", "ManageGallery", new { returnUrl = ret }) %>">
<table id="photos">
<% foreach (Photo p in Model.Records) { %>
    <tr><td><input type="checkbox" name="CheckBoxGroup" value="<%= p.ThreadID %>" /></td>
        <td><%= p.ThreadID %></td><td class="subject"><%= Html.Encode(p.Subject) %></td><td><%= Html.Encode(p.Author) %></td>
        <td><%= p.AuditingStatus %></td><td><%= p.IsEssential ? "精华" : "" %> <%= p.SpecialOrder > 0 ? "置顶" : "" %></td><td><%= p.SiteCategoryID %></td>
        <td><a href="<%= Url.Action("DeleteGallery", "ManageGallery", new { threadID = p.ThreadID }) %>">删除</a></td></tr>
<% } %>
</table>
<p>共 <%= Model.TotalRecords %> 张
    <input type="submit" value="删除" />
    <input type="submit" value="通过" formaction="<%= Url.Action("UpdateGalleryAuditingStatus", "ManageGallery", new { returnUrl = ret, auditingStatus = AuditingStatuses.Success }) %>" />
    <input type="submit" value="不通过" formaction="<%= Url.Action("UpdateGalleryAuditingStatus", "ManageGallery", new { returnUrl = ret, auditingStatus = AuditingStatuses.Fail }) %>" />
    <input type="submit" value="精华" formaction="<%= Url.Action("SetEssential", "ManageGallery", new { returnUrl = ret }) %>" />
    <input type="submit" value="取消精华" formaction="<%= Url.Action("CancelEssential", "ManageGallery", new { returnUrl = ret }) %>" />
    <input type="submit" value="置顶" formaction="<%= Url.Action("SetTop", "ManageGallery", new { returnUrl = ret }) %>" />
    <input type="submit" value="取消置顶" formaction="<%= Url.Action("CancelTop", "ManageGallery", new { returnUrl = ret }) %>" />
    <input type="submit" value="设置站点分类" formaction="<%= Url.Action("Control_SetSiteCategories", "ManageGallery") %>" /></p>
</form>
