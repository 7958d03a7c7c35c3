<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.PrivateMessage>" %>
<% if (TempData["StatusMessageContent"] != null) { %><p class="status"><%= Html.Encode(TempData["StatusMessageContent"]) %></p><% } %>
<h2><%= Html.Encode(Model.Subject) %></h2>
<p><%= Html.Encode(Model.Sender) %> → <%= Html.Encode(Model.Receiver) %>，<%= Model.CreateDate %></p>
<div><%= Model.Body %></div>
<% foreach (DalroNia.Common.PrivateMessagePost post in Model.Posts) { %>
<div class="post">
    <p><%= Html.Encode(post.Author) %>，<%= post.PostDate %>：<%= Html.Encode(post.Subject) %></p>
    <div><%= Html.Encode(post.Body) %></div>
</div>
<% } %>
<form method="post" action="<%= Url.Action("ReplyMessage", new { threadID = Model.ThreadID }) %>">
    <p>回复：<textarea name="body"></textarea></p>
    <p><input type="submit" value="回复" /></p>
</form>
