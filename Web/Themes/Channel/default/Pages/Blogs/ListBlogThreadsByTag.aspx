<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <h1>标签：<%= Html.Encode(ViewData["tagName"]) %></h1>
    <% Html.RenderAction("Control_ListBlogThreads", "ChannelBlog", new { pageIndex = 1, tagName = ViewData["tagName"] }); %>
</asp:Content>
