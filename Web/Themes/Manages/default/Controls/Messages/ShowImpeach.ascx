<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<p>被举报的地址：<a href="<%= Html.Encode(ViewData["originalUrl"]) %>"><%= Html.Encode(ViewData["originalUrl"]) %></a></p>
<p>举报说明：<%= Html.Encode(ViewData["remark"]) %></p>
