<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.IEnumerable<DalroNia.Club.ClubApplicationCommend>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Club" %>
<ul>
<% foreach (ClubApplicationCommend commend in Model) { %>
    <li><a href="<%= SiteUrls.Instance().ShowBlogThread(UserID2UserNameDictionary.GetUserName(commend.AuthorUserID), new BlogThread { ThreadID = commend.ThreadID }) %>"><%= Html.Encode(commend.Subject) %></a> (<%= Html.Encode(commend.Author) %>, 推荐人 <%= Html.Encode(commend.Commender) %>)</li>
<% } %>
</ul>
