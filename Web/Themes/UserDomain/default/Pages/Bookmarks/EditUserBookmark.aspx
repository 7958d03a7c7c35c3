<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<DalroNia.Bookmark.UserBookmark>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= Html.Encode(ViewData["PageTitle"]) %></title>
</head>
<body>
    <% string userDomainName = (string)ViewContext.RouteData.Values["userDomainName"]; %>
    <p>
        <a href="<%= Url.Action("Home") %>">网摘首页</a> |
        <a href="<%= Url.Action("EditUserBookmark") %>">添加网摘</a> |
        <a href="<%= Url.Action("ManageBookmarks") %>">管理网摘</a> |
        <a href="<%= Url.Action("ManageUserCategories") %>">管理分类</a> |
        <a href="<%= Url.Action("ManageBookmarkUserTags") %>">管理标签</a> |
        <a href="<%= Url.Action("Home", "ChannelBookmark") %>">网摘频道</a>
    </p>
    <form method="post" action="<%= Url.Action("Search") %>">
        <input type="text" name="Keyword" /> <input type="submit" value="搜索我的网摘" />
    </form>
<% if (TempData["StatusMessageContent"] != null) { %><p class="status"><%= TempData["StatusMessageContent"] %></p><% } %>

    <form method="post" action="<%= Url.Action("CreateUpdateBookmark", new { bookmarkID = Model.UserBookmarkID }) %>">
        <% if (Model.UserBookmarkID == 0) { %><p>网址：<input type="text" name="bookmarkUrl" value="<%= Html.Encode(Model.BookmarkUrl) %>" /></p><% } else { %><p>网址：<%= Html.Encode(Model.BookmarkUrl) %></p><% } %>
        <p>标题：<input type="text" name="title" value="<%= Html.Encode(Model.Title) %>" /></p>
        <p>缩略图：<input type="text" name="thumbnailUrl" value="<%= Html.Encode(Model.ThumbnailUrl) %>" /></p>
        <p>描述：<textarea name="body"><%= Html.Encode(Model.Body) %></textarea></p>
        <p>标签：<input type="text" name="itemTag" value="<%= Html.Encode(ViewData["tagList"]) %>" /></p>
        <p>评分：<input type="text" name="star" value="<%= Model.Rate %>" /></p>
        <p>我的分类：<% Html.RenderAction("Control_UserCategoryDropDownList", new { selectedCategoryID = Model.UserCategoryID }); %></p>
        <% if (Model.UserBookmarkID == 0) { %>
        <p>站点类别：<select name="bookmarkSiteCategoryDDL"><option value="0"></option>
            <% foreach (SiteCategory category in SiteCategories.Instance(ApplicationIDs.Instance().Bookmark()).GetAll()) { %>
            <option value="<%= category.CategoryID %>"><%= Html.Encode(category.CategoryName) %></option>
            <% } %></select></p>
        <p>评论：<textarea name="comment"></textarea></p>
        <% } %>
        <p>公开：<select name="isPublic"><option value="true"<%= Model.IsPublic ? " selected=\"selected\"" : "" %>>是</option><option value="false"<%= Model.IsPublic ? "" : " selected=\"selected\"" %>>否</option></select></p>
        <% DalroNia.Common.PagingDataSet<DalroNia.Club.Club> myClubs = ViewData["myClubs"] as DalroNia.Common.PagingDataSet<DalroNia.Club.Club>;
           System.Collections.Generic.List<int> commendClubIDs = ViewData["commendClubIDs"] as System.Collections.Generic.List<int>;
           if (myClubs != null && myClubs.Records.Count > 0) { %>
        <p>推荐到群组：<% foreach (DalroNia.Club.Club club in myClubs.Records) { %>
            <input type="checkbox" name="clubCommendCheckBox" value="<%= club.ClubID %>"<%= commendClubIDs != null && commendClubIDs.Contains(club.ClubID) ? " checked=\"checked\"" : "" %> /> <%= Html.Encode(club.ClubName) %>
        <% } %></p>
        <% } %>
        <input type="submit" value="保存" />
    </form>

</body>
</html>
