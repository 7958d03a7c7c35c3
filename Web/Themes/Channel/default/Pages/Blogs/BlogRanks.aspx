<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Common.PagingDataSet<DalroNia.Blog.BlogSection>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <h1>博客排行</h1>
    <ol>
    <% foreach (BlogSection section in Model.Records) { %>
        <li class="blog-section"><%= Html.Encode(section.SectionName) %> (<%= section.OwnerUserID %>)</li>
    <% } %>
    </ol>
</asp:Content>
