<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Bookmark.Bookmark>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<% if (TempData["StatusMessageType"] != null) { %><p class="status">更新成功</p><% } %>
<form method="post" action="<%= Url.Action("UpdateBookmark", new { bookmarkID = Model.BookmarkID, pageIndex = Request.QueryString["pageIndex"] }) %>">
    <p>标题：<input type="text" name="title" value="<%= Html.Encode(Model.Title) %>" /></p>
    <p>缩略图：<input type="text" name="Thumbnail" value="<%= Html.Encode(Model.ThumbnailUrl) %>" /></p>
    <p>描述：<textarea name="Brief"><%= Html.Encode(Model.Body) %></textarea></p>
    <p>点击数：<input type="text" name="hitTimes" value="<%= Model.HitTimes %>" /> 周：<input type="text" name="weekHitTimes" value="<%= Model.WeekHitTimes %>" /> 日：<input type="text" name="dayHitTimes" value="<%= Model.DayHitTimes %>" /></p>
    <input type="submit" value="保存" />
</form>
