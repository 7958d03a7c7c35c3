<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<string>" %>
<ul class="pribenix-nav"><%= Model %></ul>
