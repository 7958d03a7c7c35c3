<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Club.Club>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<% if (TempData["StatusMessageType"] != null) { %><p class="status">推荐成功</p><% } %>
<% System.Collections.Generic.List<int> commendClubIDs = ViewData["commendClubIDs"] as System.Collections.Generic.List<int>; %>
<form method="post" action="<%= Url.Action("RecommendBookmarkToMyClub", new { bookmarkID = ViewData["bookmarkID"] }) %>">
    <% foreach (DalroNia.Club.Club club in Model.Records) { %>
    <p><input type="checkbox" name="clubCommendCheckBox" value="<%= club.ClubID %>"<%= commendClubIDs != null && commendClubIDs.Contains(club.ClubID) ? " checked=\"checked\"" : "" %> /> <%= Html.Encode(club.ClubName) %></p>
    <% } %>
    <input type="submit" value="推荐" />
</form>
