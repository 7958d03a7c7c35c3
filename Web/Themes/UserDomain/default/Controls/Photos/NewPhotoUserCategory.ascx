<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; %>
<form method="post" action="<%= Url.Action("CreatePhotoUserCategory", "Photo", new { userDomainName = u }) %>">
    <p>新相簿: <input type="text" name="userCategoryName" /> 排序: <input type="text" name="userCategoryOrder" value="0" /> 描述: <input type="text" name="userCategoryDescription" />
    <input type="submit" value="创建" /></p>
</form>
