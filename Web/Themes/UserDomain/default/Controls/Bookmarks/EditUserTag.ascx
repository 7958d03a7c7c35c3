<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Application.UserTag>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<% if (TempData["StatusMessageType"] != null) { %><p class="status">操作成功</p><% } %>

<form method="post" action="<%= Url.Action("CreateUpdateUserTag", new { tagID = Model.TagID }) %>">
    <p>标签：<input type="text" name="tagName" value="<%= Html.Encode(Model.TagName) %>" /></p>
    <input type="submit" value="保存" />
</form>
