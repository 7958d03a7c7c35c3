<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Club.Club>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; %>
<% System.Collections.Generic.List<int> ids = ViewData["commendClubIDs"] as System.Collections.Generic.List<int>; %>
<% foreach (DalroNia.Club.Club club in Model.Records) { %>
    <label><input type="checkbox" name="<%= ViewData["controlName"] %>" value="<%= club.ClubID %>"<%= ids != null && ids.Contains(club.ClubID) ? " checked=\"checked\"" : "" %> /><%= Html.Encode(club.ClubName) %></label>
<% } %>
