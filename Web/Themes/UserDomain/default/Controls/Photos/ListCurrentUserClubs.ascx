<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Club.Club>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; %>
<form method="post" action="<%= Url.Action("UpdateCommendClubsForThreadID", "Photo", new { userDomainName = u, threadID = ViewData["threadID"] }) %>">
<p>推荐到我的圈子:
<% System.Collections.Generic.List<int> ids = ViewData["commendClubIDs"] as System.Collections.Generic.List<int>; %>
<% foreach (DalroNia.Club.Club club in Model.Records) { %>
    <label><input type="checkbox" name="selectedClubIDs" value="<%= club.ClubID %>"<%= ids != null && ids.Contains(club.ClubID) ? " checked=\"checked\"" : "" %> /><%= Html.Encode(club.ClubName) %></label>
<% } %>
<input type="submit" value="推荐" /></p>
</form>
