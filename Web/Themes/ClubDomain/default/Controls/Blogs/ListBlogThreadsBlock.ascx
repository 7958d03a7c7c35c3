<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.IList<DalroNia.Club.ClubApplicationCommend>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Club" %>
<% Html.RenderPartial("Controls/Blogs/CommendList.ascx", Model); %>
<p>共 <%= ViewData["totalRecords"] %> 篇</p>
