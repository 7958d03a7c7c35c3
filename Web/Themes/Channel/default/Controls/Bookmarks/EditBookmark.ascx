<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Bookmark.Bookmark>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<% if (TempData["StatusMessageType"] != null) { %><p class="status">更新成功</p><% } %>
<form method="post" action="<%= Url.Action("UpdateBookmark", "ChannelBookmark", new { bookmarkID = Model.BookmarkID, sortBy = ViewData["sortBy"], pageIndex = ViewData["pageIndex"] }) %>">
    <p>标题：<input type="text" name="title" value="<%= Html.Encode(Model.Title) %>" /></p>
    <p>缩略图：<input type="text" name="thumbnail" value="<%= Html.Encode(Model.ThumbnailUrl) %>" /></p>
    <p>描述：<textarea name="brief"><%= Html.Encode(Model.Body) %></textarea></p>
    <p>点击数：<input type="text" name="hitTimes" value="<%= Model.HitTimes %>" /> 周：<input type="text" name="weekHitTimes" value="<%= Model.WeekHitTimes %>" /> 日：<input type="text" name="dayHitTimes" value="<%= Model.DayHitTimes %>" /></p>
    <p>站点类别：<select name="bookmarkSiteCategoryDDL"><option value="0"></option>
        <% foreach (SiteCategory category in SiteCategories.Instance(ApplicationIDs.Instance().Bookmark()).GetAll()) { %>
        <option value="<%= category.CategoryID %>"<%= category.CategoryID == Model.SiteCategoryID ? " selected=\"selected\"" : "" %>><%= Html.Encode(category.CategoryName) %></option>
        <% } %></select></p>
    <input type="submit" value="保存" />
</form>
