<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<System.Collections.Generic.List<DalroNia.Application.SiteCategory>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <h2>分类</h2>
    <ul>
    <% foreach (SiteCategory category in Model) { %>
        <li><a href="<%= Url.Action("ListBlogThreadsByCategory", "ChannelBlog", new { categoryID = category.CategoryID }) %>"><%= Html.Encode(category.CategoryName) %></a></li>
    <% } %>
    </ul>
    <h2>推荐日志</h2>
    <% Html.RenderAction("Control_RecommendBlogThreadBlock", "ChannelBlog", new { displayCount = 9 }); %>
    <h2>最新日志</h2>
    <% Html.RenderAction("Control_ListBlogThreads", "ChannelBlog", new { pageIndex = 1 }); %>
</asp:Content>
