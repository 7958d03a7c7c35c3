<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Common.SearchResultDataSet<DalroNia.Blog.BlogThread>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <% BlogThreadFullTextQuery query = (BlogThreadFullTextQuery)ViewData["Query"]; %>
    <h1>搜索：<%= Html.Encode(query.Keyword) %></h1>
    <% if (Model != null) { %>
    <p>共 <span class="total"><%= Model.TotalRecords %></span> 篇</p>
    <ul>
    <% foreach (BlogThread thread in Model.Records) { %>
        <li class="search-result" data-thread-id="<%= thread.ThreadID %>"><%= thread.Subject %> - <%= Html.Encode(thread.Author) %><br /><%= thread.Body %></li>
    <% } %>
    </ul>
    <% } %>
</asp:Content>
