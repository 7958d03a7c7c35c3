<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Gallery.PhotoComment>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% string ret = Request.Url.PathAndQuery; %>
<form method="post" action="<%= Url.Action("DeleteGalleryComments", "ManageGallery", new { returnUrl = ret }) %>">
<table id="comments">
<% foreach (PhotoComment c in Model.Records) { %>
    <tr><td><input type="checkbox" name="CheckBoxGroup" value="<%= c.PostID %>:<%= c.OwnerUserID %>" /></td>
        <td><%= c.PostID %></td><td><%= Html.Encode(c.Author) %></td><td class="commentBody"><%= c.Body %></td><td><%= c.AuditingStatus %></td></tr>
<% } %>
</table>
<p>共 <%= Model.TotalRecords %> 条
    <input type="submit" value="删除" />
    <input type="submit" value="通过" formaction="<%= Url.Action("UpdateCommentAuditingStatus", "ManageGallery", new { returnUrl = ret, auditingStatus = AuditingStatuses.Success }) %>" />
    <input type="submit" value="不通过" formaction="<%= Url.Action("UpdateCommentAuditingStatus", "ManageGallery", new { returnUrl = ret, auditingStatus = AuditingStatuses.Fail }) %>" /></p>
</form>
