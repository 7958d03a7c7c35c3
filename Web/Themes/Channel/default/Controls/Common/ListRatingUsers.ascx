<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.IList<DalroNia.Application.Rating>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<ul>
<% foreach (Rating rating in Model) { %>
    <li class="rating-user" data-user-id="<%= rating.UserID %>"><%= Html.Encode(rating.Author) %>: <%= rating.Rate %></li>
<% } %>
</ul>
