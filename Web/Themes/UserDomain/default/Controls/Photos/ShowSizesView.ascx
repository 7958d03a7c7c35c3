<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; %>
<% GalleryImageType size = (GalleryImageType)Enum.Parse(typeof(GalleryImageType), Convert.ToString(ViewContext.RouteData.Values["galleryImageType"] ?? Request.QueryString["galleryImageType"] ?? "Details"), true); %>
<img src="<%= SiteUrls.Instance().PictureUrl(Convert.ToInt32(ViewContext.RouteData.Values["threadID"] ?? Request.QueryString["threadID"]), size) %>" alt="" />
