<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Application.UserCategory>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; %>
<p><a href="<%= Url.Action("SlideShowPhotosByCategory", "Photo", new { userDomainName = u, categoryID = Model.CategoryID }) %>">幻灯片</a>
<% if ((bool)ViewData["manager"]) { %><a href="<%= Url.Action("EditPhotoCategory", "Photo", new { userDomainName = u, categoryID = Model.CategoryID }) %>">编辑相簿</a><% } %></p>
