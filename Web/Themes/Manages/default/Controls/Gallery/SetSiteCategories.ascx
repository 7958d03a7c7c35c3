<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% if (ViewData["StatusMessageContent"] != null) { %><p class="status"><%= Html.Encode(ViewData["StatusMessageContent"]) %></p><% } %>
<form method="post" action="<%= Url.Action("Control_UpdateSiteCategories", "ManageGallery", new { selectedThreadIDsString = ViewData["ListThreadID"] }) %>">
    <p>图片: <%= Html.Encode(ViewData["ListThreadID"]) %></p>
    <p>站点分类: <select name="toCategoryID"><option value="-1">请选择</option>
    <% foreach (DalroNia.Application.SiteCategory c in DalroNia.Application.SiteCategories.Instance(ApplicationIDs.Instance().Gallery()).GetRoots()) { %>
        <option value="<%= c.CategoryID %>"><%= Html.Encode(c.CategoryName) %></option>
    <% } %></select> <input type="submit" value="设置" /></p>
</form>
