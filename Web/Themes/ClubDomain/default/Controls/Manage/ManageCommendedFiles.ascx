<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Club.ClubApplicationCommend>>" %>
<%@ Import Namespace="DalroNia.Club" %>
<form method="post" action="<%= Url.Action("DeleteCommendFileItems", "ClubFile", new { clubDomainName = ViewContext.RouteData.Values["clubDomainName"] }) %>">
<table id="commends">
<% foreach (ClubApplicationCommend c in Model.Records) { %>
    <tr><td><input type="checkbox" name="commendItemsCheckBoxGroup" value="<%= c.CommendID %>" /></td><td><%= Html.Encode(c.Subject) %></td><td><%= Html.Encode(c.Commender) %></td></tr>
<% } %>
</table>
<p>共 <%= Model.TotalRecords %> 个 <input type="submit" value="删除" /></p>
</form>
