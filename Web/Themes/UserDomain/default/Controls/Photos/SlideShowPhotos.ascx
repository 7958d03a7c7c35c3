<%@ Control Language="C#" Inherits="System.Web.Mvc.ViewUserControl" %>
<%@ Import Namespace="DalroNia.Common" %>
<%@ Import Namespace="DalroNia.Configuration" %>
<%@ Import Namespace="DalroNia.Gallery" %>
<% string u = (string)ViewContext.RouteData.Values["userDomainName"]; %>
<div id="slideshow"></div>
<script type="text/javascript">
    function SlideshowElement(src, index, title, body, url, alt, thumbnail) { this.src = src; this.index = index; this.title = title; this.body = body; this.url = url; this.alt = alt; this.thumbnail = thumbnail; }
    var slideshowElements = [<%= ViewData["elements"] %>];
    var slideshowIndex = 0;
    function showSlide() {
        if (slideshowElements.length == 0) return;
        var e = slideshowElements[slideshowIndex % slideshowElements.length];
        document.getElementById("slideshow").innerHTML = '<a href="' + e.url + '"><img src="' + e.src + '" alt="' + e.alt + '" /></a><p>' + e.title + '</p>';
        slideshowIndex++;
        setTimeout(showSlide, 3000);
    }
    showSlide();
</script>
