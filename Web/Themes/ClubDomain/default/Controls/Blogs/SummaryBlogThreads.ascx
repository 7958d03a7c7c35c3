<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Club.ClubApplicationCommend>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Club" %>
<% Html.RenderPartial("Controls/Blogs/CommendList.ascx", Model.Records); %>
<% for (int i = 1; Model.PageSize > 0 && i <= (Model.TotalRecords + Model.PageSize - 1) / Model.PageSize; i++) { %><a href="?pageIndex=<%= i %>"><%= i %></a> <% } %>
