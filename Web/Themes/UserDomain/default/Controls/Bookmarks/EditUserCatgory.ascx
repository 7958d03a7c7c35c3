<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Application.UserCategory>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<% if (TempData["StatusMessageType"] != null) { %><p class="status">操作成功</p><% } %>

<form method="post" action="<%= Url.Action("CreateUpdateUserCategory", new { categoryID = Model.CategoryID }) %>">
    <p>名称：<input type="text" name="userCategoryName" value="<%= Html.Encode(Model.CategoryName) %>" /></p>
    <p>描述：<input type="text" name="userCategoryDescription" value="<%= Html.Encode(Model.Description) %>" /></p>
    <p>顺序：<input type="text" name="userCategoryOrder" value="<%= Model.DisplayOrder %>" /></p>
    <input type="submit" value="保存" />
</form>
