<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.User>" %>
<% if (TempData["StatusMessageContent"] != null) { %><p class="status"><%= Html.Encode(TempData["StatusMessageContent"]) %></p><% } %>
<form method="post" action="<%= Url.Action("CreateMessage") %>">
    <input type="hidden" name="receiverID" value="<%= Model.UserID %>" />
    <input type="hidden" name="toUserName" value="<%= Html.Encode(Model.UserName) %>" />
    <p>收件人：<%= Html.Encode(Model.DisplayName) %></p>
    <p>标题：<input type="text" name="subject" /></p>
    <p>内容：<textarea name="body"></textarea></p>
    <p><input type="submit" value="发送" /></p>
</form>
