<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>PRIBENIX</title>
</head>
<body>
    <h1>PRIBENIX</h1>
</body>
</html>
