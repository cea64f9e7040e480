<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<CrudViewModel>" %>
<!DOCTYPE html>
<html>
<head><title>Details</title></head>
<body>
<h2>Details</h2>
<%= FormHelper.CreateDetailsFromDBFields(Html, Model.DBObject, Model.EditableProperties, Model.CustomFields) %>
<%= Html.ActionLink("Back to the list", "List") %>
</body>
</html>
