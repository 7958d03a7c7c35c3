<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <% SiteCategory category = (SiteCategory)ViewData["currentSiteCategory"]; BlogThread top = ViewData["topBlogThreadInCategory"] as BlogThread; %>
    <h1>分类：<%= Html.Encode(category.CategoryName) %></h1>
    <ul>
    <% foreach (SiteCategory child in (System.Collections.Generic.List<SiteCategory>)ViewData["childSiteCategories"]) { %>
        <li><a href="<%= Url.Action("ListBlogThreadsByCategory", "ChannelBlog", new { categoryID = child.CategoryID }) %>"><%= Html.Encode(child.CategoryName) %></a></li>
    <% } %>
    </ul>
    <% if (top != null) { %><p>热门：<%= Html.Encode(top.Subject) %></p><% } %>
    <% Html.RenderAction("Control_ListBlogThreads", "ChannelBlog", new { pageIndex = 1, categoryID = category.CategoryID }); %>
</asp:Content>
