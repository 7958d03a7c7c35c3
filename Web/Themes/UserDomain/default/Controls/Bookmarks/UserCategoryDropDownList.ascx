<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<DalroNia.Application.UserCategory>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<% object selected = TempData["selectedCategoryID"]; %>
<select name="bookmarkUserCategoryDDL"><option value="-1"></option>
    <% foreach (UserCategory category in Model) { %>
    <option value="<%= category.CategoryID %>"<%= selected != null && (int)selected == category.CategoryID ? " selected=\"selected\"" : "" %>><%= Html.Encode(category.CategoryName) %></option>
    <% } %>
</select>
