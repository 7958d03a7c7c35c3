<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>PRIBENIX 3.2 升级</title>
</head>
<body>
    <h1>升级成功</h1>
    <p>数据库已升级到 v3.2。</p>
    <p><a href="<%= ResolveUrl("~/Upgrade/clean.aspx") %>">下一步：数据转换</a> | <a href="<%= ResolveUrl("~/Default.aspx") %>">访问站点</a></p>
</body>
</html>
