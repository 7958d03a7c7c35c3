<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<DalroNia.Application.SiteCategory>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<% if (ViewData["StatusMessageContent"] != null) { %><p class="status"><%= Html.Encode(ViewData["StatusMessageContent"]) %></p><% } %>
<% if (Model != null) { %>
<form method="post" action="<%= Url.Action("Control_UpdateSiteCategories", new { selectedThreadIDsString = ViewData["ListThreadID"] }) %>">
    <select name="toCategoryID"><option value="-1"></option>
        <% foreach (SiteCategory category in Model) { %><option value="<%= category.CategoryID %>"><%= Html.Encode(category.CategoryName) %></option><% } %>
    </select>
    <input type="submit" value="设置类别" />
</form>
<% } %>
