<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.IList<DalroNia.Blog.BlogSection>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<ul>
<% foreach (BlogSection section in Model) { %>
    <li class="blog-section"><%= Html.Encode(section.SectionName) %></li>
<% } %>
</ul>
