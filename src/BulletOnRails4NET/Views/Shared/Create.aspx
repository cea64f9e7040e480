<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<CrudViewModel>" %>
<!DOCTYPE html>
<html>
<head><title>Create</title></head>
<body>
<h2>Create</h2>
<%= Html.ValidationSummary() %>
<% using (Html.BeginForm()) { %>
<%= FormHelper.CreateFormFieldsFromDBFields(Html, Model.DBObject, Model.EditableProperties, Model.CustomFields) %>
<input type="submit" value="Create" />
<% } %>
<%= Html.ActionLink("Back to the list", "List") %>
</body>
</html>
