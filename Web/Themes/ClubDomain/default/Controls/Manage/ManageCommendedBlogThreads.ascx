<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PagingDataSet<DalroNia.Club.ClubApplicationCommend>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Club" %>
<form method="post" action="<%= Url.Action("DeleteCommendBlogThreadsItems", "ClubBlog") %>">
    <table>
        <% foreach (ClubApplicationCommend commend in Model.Records) { %>
        <tr>
            <td><input type="checkbox" name="commendItemsCheckBoxGroup" value="<%= commend.CommendID %>" /></td>
            <td><%= Html.Encode(commend.Subject) %></td>
            <td><%= Html.Encode(commend.Commender) %></td>
        </tr>
        <% } %>
    </table>
    <input type="submit" value="移除选中" />
</form>
