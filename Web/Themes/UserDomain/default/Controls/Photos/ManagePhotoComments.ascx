<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Gallery.PhotoComment>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; %>
<form method="post" action="<%= Url.Action("ManagePhotoCommentsByApprovalStatus", "Photo", new { userDomainName = u }) %>">
    <select name="approveDropDownList"><option value="-1">全部</option><option value="1">已批准</option><option value="0">未批准</option></select>
    <input type="submit" value="筛选" />
</form>
<form method="post" action="<%= Url.Action("DeletePhotoComments", "Photo", new { userDomainName = u }) %>">
<input type="hidden" name="approveDropDownList" value="-1" />
<table id="comments">
<% foreach (PhotoComment c in Model.Records) { %>
    <tr>
        <td><input type="checkbox" name="PhotoCommentsCheckBoxGroup" value="<%= c.PostID %>" /></td>
        <td><%= Html.Encode(c.Author) %></td><td class="commentBody"><%= c.Body %></td><td><%= c.IsApproved ? "已批准" : "未批准" %></td>
        <td><a href="<%= Url.Action("SetPhotoCommentApproveStatus", "Photo", new { userDomainName = u, threadID = c.ThreadID, postID = c.PostID, isApproved = true }) %>">批准</a>
            <a href="<%= Url.Action("SetPhotoCommentApproveStatus", "Photo", new { userDomainName = u, threadID = c.ThreadID, postID = c.PostID, isApproved = false }) %>">取消批准</a>
            <a href="<%= Url.Action("DeletePhotoComment", "Photo", new { userDomainName = u, threadID = c.ThreadID, postID = c.PostID }) %>">删除</a></td>
    </tr>
<% } %>
</table>
<p><input type="submit" value="删除选中的评论" /></p>
</form>
<form method="post" action="<%= Url.Action("SetPhotoCommentsApproveStatus", "Photo", new { userDomainName = u, isApproved = true }) %>">
<input type="hidden" name="approveDropDownList" value="-1" />
<p>批准评论ID(可多个, 逗号分隔): <input type="text" name="PhotoCommentsCheckBoxGroup" /> <input type="submit" value="批准" /></p>
</form>
