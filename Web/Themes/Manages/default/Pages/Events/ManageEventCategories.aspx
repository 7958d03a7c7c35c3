<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="DalroNia.Application" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Event" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
<h1>管理活动类别</h1>
<p>类别层数: <%= (int)ViewData["SiteCategoryDepth"] + 1 %></p>
<ul id="categories">
<% foreach (SiteCategory c in SiteCategories.Instance(ApplicationIDs.Instance().Event()).GetAll()) { %>
    <li><%= c.CategoryID %> <%= Html.Encode(c.CategoryName) %></li>
<% } %>
</ul>
</asp:Content>
