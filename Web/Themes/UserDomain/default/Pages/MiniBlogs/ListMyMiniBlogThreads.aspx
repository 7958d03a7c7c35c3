<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Common.PagingDataSet<DalroNia.MiniBlog.MiniBlogThread>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.MiniBlog" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; User owner = Users.GetUser(u); %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Html.Encode(ViewData["PageTitle"]) %></title>
</head>
<body>
    <h1>迷你博客</h1>
    <p><a href="<%= Url.Action("ListMyMiniBlogThreads", "MiniBlog", new { userDomainName = u }) %>">我的迷你博客</a>
       <a href="<%= Url.Action("ListMiniBlogThreadsOfFriends", "MiniBlog", new { userDomainName = u }) %>">好友的迷你博客</a></p>
    <% Html.RenderAction("Control_ShowMiniBlog", "MiniBlog", new { userDomainName = u }); %>
    <% if (owner != null) { %>
    <form method="post" action="<%= Url.Action("CreateMiniBlogThread", "MiniBlog", new { userDomainName = u, ownerUserID = owner.UserID, returnUrl = Request.RawUrl }) %>">
        <textarea name="miniBlogBody"></textarea> <input type="submit" value="发表" />
    </form>
    <% } %>
    <% Html.RenderPartial("Controls/MiniBlogs/ListMiniBlogThreads.ascx", Model); %>
</body>
</html>
