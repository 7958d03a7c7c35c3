<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <h1>文章排行</h1>
    <% Html.RenderAction("Control_ListBlogThreads", "ChannelBlog", new { pageIndex = 1, sortBy = ViewData["sortBy"] }); %>
</asp:Content>
