<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<%-- 选择附件插入编辑器：上传新附件，或从已上传的附件中选择 --%>
<% Html.RenderAction("Control_UploadBlogAttachment", "ChannelBlog", new { threadID = Request.QueryString["threadID"], isImage = Request.QueryString["isImage"] }); %>
<% Html.RenderAction("UserContentSelector_ListBlogAttachments", "ChannelBlog"); %>
