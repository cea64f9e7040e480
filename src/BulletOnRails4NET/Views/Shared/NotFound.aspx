<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head><title>Not Found</title></head>
<body>
<h2>Not Found</h2>
<p>The record was not found.</p>
</body>
</html>
