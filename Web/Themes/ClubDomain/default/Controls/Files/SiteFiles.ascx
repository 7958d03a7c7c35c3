<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.IList<DalroNia.File.FileThread>>" %>
<%@ Import Namespace="DalroNia.File" %>
<h2>站点的文件</h2>
<ul id="siteFiles">
<% foreach (FileThread t in Model) { %>
    <li><%= Html.Encode(t.Subject) %> (<%= Html.Encode(t.Author) %>)</li>
<% } %>
</ul>
