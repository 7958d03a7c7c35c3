<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Application.UserTag>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; %>
<form method="post" action="<%= Url.Action("CreateUpdatePhotoUserTag", "Photo", new { userDomainName = u, tagID = Model == null || Model.TagID <= 0 ? (int?)null : Model.TagID }) %>">
    <p><%= Model == null || Model.TagID <= 0 ? "新标签(可多个)" : "修改标签" %>: <input type="text" name="photoTagName" value="<%= Model == null ? "" : Html.Encode(Model.TagName) %>" /> <input type="submit" value="保存" /></p>
</form>
