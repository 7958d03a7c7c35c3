<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Bookmark" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<% if (TempData["StatusMessageContent"] != null) { %><p class="status"><%= TempData["StatusMessageContent"] %></p><% } %>

<% Bookmark bookmark = (Bookmark)ViewData["bookmark"]; %>
<h1><%= Html.Encode(bookmark.Title) %></h1>
<p><a href="<%= SiteUrls.Instance().BookmarkRedirect(bookmark.BookmarkID, Url.Encode(bookmark.BookmarkUrl)) %>"><%= Html.Encode(bookmark.BookmarkUrl) %></a></p>
<div><%= bookmark.Body %></div>
<p>作者：<%= Html.Encode(bookmark.Author) %> · <%= bookmark.DateCreated %>
 · 类别：<%= bookmark.SiteCategory == null ? "" : Html.Encode(bookmark.SiteCategory.CategoryName) %></p>
<p class="counts">收藏 <%= bookmark.UserCount %> · 点击 <%= bookmark.HitTimes %> · 支持 <%= bookmark.BackerCount %> · 评论 <%= bookmark.CommentCount %></p>
<p>标签：<% foreach (UserTag tag in bookmark.Tags) { %><a href="<%= Url.Action("ListBookmarksByTag", "ChannelBookmark", new { tagName = tag.TagName }) %>"><%= Html.Encode(tag.TagName) %></a> <% } %></p>
<% if ((bool)ViewData["isRecommended"]) { %><p>已推荐</p><% } %>
<p>
    <% if (!(bool)ViewData["isUserVoted"]) { %><a href="<%= Url.Action("VoteForShow", "ChannelBookmark", new { bookmarkID = bookmark.BookmarkID }) %>">支持</a> |<% } else { %>已支持 |<% } %>
    <a href="<%= Url.Action("Control_CopyToMyBookmark", "ChannelBookmark", new { bookmarkID = bookmark.BookmarkID }) %>">收藏到我的网摘</a> |
    <a href="<%= Url.Action("Control_RecommendToMyClub", "ChannelBookmark", new { bookmarkID = bookmark.BookmarkID }) %>">推荐到群组</a>
    <% User user = DalroNia.Common.Globals.GetCurrentUser(); if (user != null && user.IsContentAdministrator) { %>
    | <a href="<%= Url.Action("Control_EditBookmark", "ChannelBookmark", new { bookmarkID = bookmark.BookmarkID, sortBy = BookmarkSortBy.Hot, pageIndex = 1 }) %>">编辑</a>
    | <a href="<%= Url.Action("DeleteBookmarkForShow", "ChannelBookmark", new { bookmarkID = bookmark.BookmarkID }) %>">删除</a>
    <% } %>
</p>
