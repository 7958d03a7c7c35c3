<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Gallery.PhotoComment>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; %>
<% int threadID = (int)ViewData["threadID"]; User cu = ViewData["currentUser"] as User; %>
<h3>评论</h3>
<% if (TempData["StatusMessageContent"] != null) { %><p class="status"><%= Html.Encode(TempData["StatusMessageContent"]) %></p><% } %>
<ul id="comments">
<% foreach (PhotoComment c in Model.Records) { %>
    <li><%= Html.Encode(c.Author) %>: <span class="commentBody"><%= c.Body %></span> (<%= c.PostDate %>)
        <a href="<%= Url.Action("DeletePhotoComment", "Photo", new { userDomainName = u, threadID = threadID, postID = c.PostID }) %>">删除</a></li>
<% } %>
</ul>
<form method="post" action="<%= Url.Action("CreatePhotoComment", "Photo", new { userDomainName = u, threadID = threadID }) %>">
    <% if (cu == null || cu.IsAnonymous) { %>
    <p>昵称: <input type="text" name="author" value="<%= Html.Encode(ViewData["rememberMyName"]) %>" />
       网址: <input type="text" name="commentWebsite" value="<%= Html.Encode(ViewData["rememberMyUrl"]) %>" />
       记住我: <input type="checkbox" name="rememberMe" value="1" /></p>
    <p>验证码: <input type="text" name="verifyCode" /> <img src="<%= SiteUrls.Instance().VerifyCodeImage(4, 14, false) %>" alt="" /></p>
    <% } %>
    <p><textarea name="photoCommentBody"></textarea></p>
    <p><input type="submit" value="发表评论" /></p>
</form>
