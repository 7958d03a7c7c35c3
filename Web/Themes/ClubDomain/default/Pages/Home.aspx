<%@ Page Language="C#" Inherits="DalroNia.Web.ClubDomainViewPage<DalroNia.Club.Club>" %>
<%@ Import Namespace="DalroNia.Club" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title><%= Html.Encode(ViewData["PageTitle"]) %></title>
</head>
<body>
    <h1><%= Html.Encode(Model.ClubName) %></h1>
    <ul>
    <% foreach (ClubMember member in ((DalroNia.Common.PagingDataSet<ClubMember>)ViewData["Members"]).Records) {
           DalroNia.Common.User user = DalroNia.Common.Users.GetUser(member.UserID); %>
        <li><%= Html.Encode(user == null ? member.UserID.ToString() : user.DisplayName) %> (<%= member.MemberRole %>)</li>
    <% } %>
    </ul>
</body>
</html>
