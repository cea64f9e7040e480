<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage<GridHelper>" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="System.Data.Linq.Mapping" %>
<% var site_root = PathResolver.GetSiteRoot();
   var controller_url = site_root + Model.controller_name + "/";
   var db_generated = ViewContext.Controller.GetType().BaseType.GetGenericArguments()[0].GetProperties()
       .Where(p => p.GetCustomAttributes(typeof(ColumnAttribute), true).Cast<ColumnAttribute>().Any(c => c.IsDbGenerated))
       .Select(p => "'" + p.Name + "'"); %>
<!DOCTYPE html>
<html>
<head>
<title><%: Model.grid_title %></title>
<link rel="stylesheet" href="<%= site_root %>node_modules/jquery-ui/dist/themes/base/jquery-ui.min.css" />
<link rel="stylesheet" href="<%= site_root %>node_modules/free-jqgrid/dist/css/ui.jqgrid.min.css" />
<script src="<%= site_root %>node_modules/jquery/dist/jquery.min.js"></script>
<script src="<%= site_root %>node_modules/free-jqgrid/dist/jquery.jqgrid.min.js"></script>
</head>
<body>
<table id="grid"></table>
<div id="pager"></div>
<form id="batch_edit">
<h3>Edit the selected rows</h3>
<div id="batch_fields"></div>
<input type="submit" value="Save the selected rows" />
</form>
<pre id="batch_results"></pre>
<script>
var controller_url = '<%= controller_url %>', db_generated = [<%= string.Join(",", db_generated) %>];

function answer(response) {
    var result = JSON.parse(response.responseText);
    return [result.Status == 'Operation Succesful', JSON.stringify(result.Data || result.Status)];
}

$.when($.getJSON('<%= Model.grid_metadata_url %>'), $.getJSON('<%= Model.assoc_data_url %>')).done(function (metadata, associations) {
    metadata = metadata[0];
    associations = associations[0];
    $.each(metadata.column_models, function (i, column) {
        column.name = column.index;
        column.editable = $.inArray(column.index, db_generated) < 0;
        if (associations[column.index]) {
            column.edittype = 'select';
            column.editoptions = { value: {} };
            $.each(associations[column.index], function (j, pair) { column.editoptions.value[pair.ID] = $.jgrid.htmlEncode(pair.Label); });
        }
    });
    $.each(metadata.form_field_models, function (i, field) {
        if ($.inArray(field.index, db_generated) < 0)
            $('#batch_fields').append($('<p>').append($('<label>').text(field.name + ' ').append($('<input>', { name: field.index }))));
    });
    $('#grid').jqGrid({
        url: '<%= Model.grid_data_url %>', datatype: 'json', colNames: metadata.column_names, colModel: metadata.column_models,
        rowNum: <%= Model.grid_rows_per_page %>, pager: '#pager', multiselect: true, autowidth: true, viewrecords: true, caption: '<%: Model.grid_title %>',
        editurl: controller_url + 'Edit'
    }).jqGrid('navGrid', '#pager', { add: false, search: false, edittext: 'Edit', deltext: 'Delete', refreshtext: 'Reload' },
        { afterSubmit: answer, closeAfterEdit: true }, {}, { url: controller_url + 'Delete', afterSubmit: answer }
    ).jqGrid('navButtonAdd', '#pager', { caption: 'Create', onClickButton: function () { location.href = controller_url + 'Create'; } });
});

$('#batch_edit').submit(function (event) {
    event.preventDefault();
    var ids = $('#grid').jqGrid('getGridParam', 'selarrrow').join(',');
    $.post(controller_url + 'EditMultiple', $(this).serialize() + '&ids_to_change=' + ids, function (result) {
        $('#batch_results').text(JSON.stringify(result));
        $('#grid').trigger('reloadGrid');
    });
});
</script>
</body>
</html>
