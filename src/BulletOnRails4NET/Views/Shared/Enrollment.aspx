<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<EnrollmentViewModel>" %>
<!DOCTYPE html>
<html>
<head><title><%: Model.ActionName %></title></head>
<body>
<h2><%: Model.EnrollmentType %></h2>
<ul>
<% foreach (var owner in Model.AllOwners) { %>
<li><%= Html.ActionLink(owner.ToString(), Model.ActionName, new { id = owner.GetId() }) %></li>
<% } %>
</ul>
<% if (Model.OwnerHasBeenSelected) { %>
<h3><%: Model.OwnerSelected %></h3>
<% using (Html.BeginForm(Model.ActionName, null, new { id = Model.OwnerSelected.GetId() })) { %>
<h4>Enrolled: tick to remove</h4>
<% foreach (var enrolled in Model.EnrolledAlready) { %>
<p><label><input type="checkbox" name="<%= EnrollmentViewModel.RemoveFieldPrefix + enrolled.GetId() %>" /> <%: enrolled %></label></p>
<% } %>
<h4>Can enrol: tick to add</h4>
<% foreach (var can_enroll in Model.AllCanEnroll) { %>
<p><label><input type="checkbox" name="<%= EnrollmentViewModel.AddFieldPrefix + can_enroll.GetId() %>" /> <%: can_enroll %></label></p>
<% } %>
<input type="submit" value="Save" />
<% } %>
<% } %>
</body>
</html>
