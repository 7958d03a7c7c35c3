<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.IList<DalroNia.Application.UserCategory>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; %>
<select name="<%= ViewData["controlName"] %>" class="<%= ViewData["cssClass"] %>">
    <option value="0">无</option>
<% foreach (DalroNia.Application.UserCategory c in Model) { %>
    <option value="<%= c.CategoryID %>"<%= c.CategoryID == (int)ViewData["currentCategoryID"] ? " selected=\"selected\"" : "" %>><%= Html.Encode(c.CategoryName) %></option>
<% } %>
</select>
