<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<DalroNia.Application.SiteCategory>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<% System.Collections.Generic.List<int> list = ViewData["list"] as System.Collections.Generic.List<int>; %>
<form method="post" action="<%= Url.Action("UpdateBookmarkSiteCategories", new { status = ViewData["categoryStatus"] }) %>">
    <% if (list != null) foreach (int id in list) { %><input type="hidden" name="list" value="<%= id %>" /><% } %>
    <select name="categoryDDL">
        <% foreach (SiteCategory category in Model) { %><option value="<%= category.CategoryID %>"><%= Html.Encode(category.CategoryName) %></option><% } %>
    </select>
    <input type="submit" value="设置类别" />
</form>
