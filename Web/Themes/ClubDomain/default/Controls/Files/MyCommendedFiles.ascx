<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<DalroNia.File.FileThread>>" %>
<%@ Import Namespace="DalroNia.File" %>
<h2>我推荐的文件</h2>
<ul id="myCommendedFiles">
<% foreach (FileThread t in Model) { %>
    <li><%= Html.Encode(t.Subject) %></li>
<% } %>
</ul>
