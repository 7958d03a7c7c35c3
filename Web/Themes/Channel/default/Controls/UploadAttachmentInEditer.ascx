<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl<DalroNia.Common.UploadAttachmentSettings>" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Blog" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Application" %>
<%-- 编辑器中上传附件：表单提交到上传处理程序（SWFUpload 的字段名） --%>
<form method="post" enctype="multipart/form-data" action="<%= Model.UploadUrl %>">
    <input type="hidden" name="currentUserID" value="<%= Html.Encode(EncryptManager.EncryptTokenForInviteFriend(Globals.GetCurrentUser().UserID.ToString())) %>" />
    <input type="hidden" name="associateID" value="<%= Model.AssociateID %>" />
    <input type="file" name="Filedata" />
    <input type="submit" value="上传" />
</form>
<p>允许的文件类型：<span class="file-types"><%= Html.Encode(Model.FileTypes) %></span>；单个文件不超过 <%= Html.Encode(Model.FileSizeLimit) %> KB，一次最多 <%= Model.FileQueryLimit %> 个</p>
