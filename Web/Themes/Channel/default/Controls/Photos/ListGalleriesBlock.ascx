<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.IList<DalroNia.Gallery.PhotoSection>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<h3><%= Html.Encode(ViewData["controlTitle"]) %></h3>
<ul>
<% foreach (PhotoSection s in Model) { User o = Users.GetUser(s.OwnerUserID); if (o == null) continue; %>
    <li><a href="<%= Url.Action("Home", "Photo", new { userDomainName = o.UserName }) %>"><%= Html.Encode(s.SectionName) %></a> 图片 <%= s.PhotoCount %> 浏览 <%= s.HitTimes %> 评论 <%= s.CommentCount %></li>
<% } %>
</ul>
