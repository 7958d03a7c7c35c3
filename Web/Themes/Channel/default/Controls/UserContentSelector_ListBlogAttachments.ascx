<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<System.Collections.Generic.List<DalroNia.Application.Attachment>>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<%@ Import Namespace="DalroNia.Web" %>
<% StatusMessageData message = TempData["StatusMessageData"] as StatusMessageData; %>
<% if (message != null) { %><p class="status"><%= Html.Encode(message.MessageContent) %></p><% } %>
<ul>
<% foreach (Attachment attachment in Model) { %>
    <li class="blog-attachment" data-attachment-id="<%= attachment.AttachmentID %>" data-thread-id="<%= attachment.AssociateID %>">
        <%= Html.Encode(attachment.FriendlyFileName) %>
        <% string url = Url.Content("~/Services/Blog/BlogPhoto.ashx?AttachmentID=" + attachment.AttachmentID + "&PhotoType=Original"); %>
        <a class="pick" href="<%= url %>" onclick="window.opener && window.opener.insertAttachment && window.opener.insertAttachment(this.href); return false;">插入</a>
        <a href="<%= Url.Action("DeleteBlogAttachment", "ChannelBlog", new { attachmentID = attachment.AttachmentID }) %>">删除</a>
    </li>
<% } %>
</ul>
