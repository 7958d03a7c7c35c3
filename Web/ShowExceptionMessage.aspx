<%@ Page Language="C#" %>
<%@ Import Namespace="DalroNia.Common" %>
<script runat="server">
    // 错误页：~/ShowExceptionMessage/{exceptionType}?message=...（ExceptionModule 转到这里）
    string title;
    string message;

    protected void Page_Load(object sender, EventArgs e)
    {
        object routeValue = Page.RouteData == null ? null : Page.RouteData.Values["exceptionType"];
        string typeText = routeValue != null ? routeValue.ToString() : (Request.PathInfo ?? string.Empty).Trim('/');
        int typeValue;
        ExceptionType exceptionType = int.TryParse(typeText, out typeValue) ? (ExceptionType)typeValue : ExceptionType.None;

        string language = Globals.GetCurrentUserLanguage();
        title = ResourceManager.GetString("Title_ShowExceptionMessage", language);
        message = Request.QueryString["message"];
        if (exceptionType != ExceptionType.Custom || string.IsNullOrEmpty(message))
            message = ResourceManager.GetString("Exception_" + (int)exceptionType, language);
    }
</script>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title><%= HttpUtility.HtmlEncode(title) %></title>
</head>
<body>
    <h1><%= HttpUtility.HtmlEncode(title) %></h1>
    <p class="error"><%= HttpUtility.HtmlEncode(message) %></p>
    <p><a href="<%= ResolveUrl("~/") %>">返回首页</a></p>
</body>
</html>
