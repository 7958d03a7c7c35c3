<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.IEnumerable<DalroNia.Blog.BlogThread>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Club" %>
<ul>
<% foreach (BlogThread thread in Model) { %>
    <li><a href="<%= SiteUrls.Instance().ShowBlogThread(UserID2UserNameDictionary.GetUserName(thread.OwnerUserID), thread) %>"><%= Html.Encode(thread.Subject) %></a> (<%= Html.Encode(thread.Author) %>)</li>
<% } %>
</ul>
