<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Common.PagingDataSet<DalroNia.Club.ClubApplicationCommend>>" %>
<%@ Import Namespace="DalroNia.Club" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.File" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Html.Encode(ViewData["PageTitle"]) %></title>
</head>
<body>
    <% string club = (string)ViewContext.RouteData.Values["clubDomainName"]; User user = Globals.GetCurrentUser(); %>
    <h1>推荐的文件</h1>
    <ul id="commendedFiles">
    <% foreach (ClubApplicationCommend c in Model.Records) { %>
        <li><%= Html.Encode(c.Subject) %> (<%= Html.Encode(c.Commender) %>)</li>
    <% } %>
    </ul>
    <p>共 <%= Model.TotalRecords %> 个 <a href="<%= Url.Action("ManageCommendedFiles", "ClubFile", new { clubDomainName = club }) %>">管理推荐文件</a></p>
    <% Html.RenderAction("Control_ListFilesBlock", "ClubFile", new { clubDomainName = club, pageSize = 5 }); %>
    <% Html.RenderAction("Control_SiteFiles", "ClubFile", new { clubDomainName = club, sortBy = FileThreadsSortBy.PostDate, pageSize = 10 }); %>
    <% if (user != null) Html.RenderAction("Control_MyCommendedFiles", "ClubFile", new { clubDomainName = club, userID = user.UserID }); %>
</body>
</html>
