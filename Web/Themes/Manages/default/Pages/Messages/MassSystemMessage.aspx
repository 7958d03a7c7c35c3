<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<System.Collections.Generic.List<DalroNia.Common.Role>>" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Html.Encode(ViewData["PageTitle"]) %></title>
</head>
<body>
    <p>
        <a href="<%= Url.Action("MessageInBox") %>">客服收件箱</a> |
        <a href="<%= Url.Action("MessageOutBox") %>">客服发件箱</a> |
        <a href="<%= Url.Action("ManageImpeaches") %>">举报管理</a> |
        <a href="<%= Url.Action("MassSystemMessage") %>">群发消息</a>
    </p>
    <% DalroNia.Web.StatusMessageData status = TempData["StatusMessageData"] as DalroNia.Web.StatusMessageData; %>
    <% if (status != null) { %><p class="status"><%= Html.Encode(status.MessageContent) %></p><% } %>
    <form method="post" action="<%= Url.Action("MassSystemMessageAction") %>">
        <p>收件人：
            <label><input type="radio" name="type" value="<%= (int)DalroNia.Common.ReceiversTypes.AllUsers %>" checked="checked" />所有用户</label>
            <label><input type="radio" name="type" value="<%= (int)DalroNia.Common.ReceiversTypes.UserRole %>" />角色</label>
            <select name="roleID"><% foreach (DalroNia.Common.Role role in Model) { %><option value="<%= role.RoleID %>"><%= Html.Encode(role.FriendlyRoleName) %></option><% } %></select>
            <label><input type="radio" name="type" value="<%= (int)DalroNia.Common.ReceiversTypes.UserRank %>" />等级</label>
            <input type="text" name="minRank" value="1" /> - <input type="text" name="maxRank" value="1" />
        </p>
        <p>发送方式：
            <label><input type="radio" name="transportMode" value="<%= (int)DalroNia.Common.TransportModes.PrivateMessage %>" checked="checked" />私信</label>
            <label><input type="radio" name="transportMode" value="<%= (int)DalroNia.Common.TransportModes.Email %>" />电子邮件</label>
        </p>
        <p>标题：<input type="text" name="subject" value="<%= Html.Encode(TempData["subject"]) %>" /></p>
        <p>内容：<textarea name="body"><%= Html.Encode(TempData["body"]) %></textarea></p>
        <p><input type="submit" value="发送" /></p>
    </form>
</body>
</html>
