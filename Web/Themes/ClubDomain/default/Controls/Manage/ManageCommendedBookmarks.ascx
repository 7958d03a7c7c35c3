<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Club.ClubApplicationCommend>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Club" %>
<form method="post" action="<%= Url.Action("DeleteCommendBookmarkItems", "ClubBookmark") %>">
    <table>
        <% foreach (ClubApplicationCommend commend in Model.Records) { %>
        <tr>
            <td><input type="checkbox" name="commendItemsCheckBoxGroup" value="<%= commend.CommendID %>" /></td>
            <td><a href="<%= SiteUrls.Instance().ShowBookmark(commend.ThreadID) %>"><%= Html.Encode(commend.Subject) %></a></td>
            <td><%= Html.Encode(commend.Commender) %></td>
        </tr>
        <% } %>
    </table>
    <input type="submit" value="移除选中" />
</form>
