/*
 * Builds the column settings a jqGrid page needs from a model's reflected properties. The
 * constructor passes everything to PopulateSettingsForGrid, which stores the URLs, page size and
 * title. It turns each property with exactly one LINQ to SQL ColumnAttribute into a humanized
 * column name and a column model, and copies the column models as form field models.
 * UpdateGridMetaData then wraps the three lists in the JsonResult that
 * ScaffoldController.GetGridMetaData returns.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web;
using System.Reflection;
using System.Data.Linq.Mapping;

namespace BulletOnRails4NET.Controllers
{
    /// <summary>
    /// Property names stay lower case because they become the JSON keys of a jqGrid column model;
    /// index holds the raw property name, which comes back as the sort column in grid data
    /// requests.
    /// </summary>
    public class GridColumnModel
    {
        public string name { get; set; }
        public int width { get; set; }
        public string index { get; set; }

        public GridColumnModel(string name, int width, string index)
        {
            this.name = name;
            this.width = width;
            this.index = index;
        }
    }

    public class GridHelper
    {
        public string column_settings { get; set; }
        public string column_headings { get; set; }
        public int grid_rows_per_page { get; set; }
        public string grid_title { get; set; }
        public bool clear_fields_on_new { get; set; }
        public string grid_metadata_url { get; set; }
        public string grid_data_url { get; set; }
        public string assoc_data_url { get; set; }
        public string controller_name { get; set; }
        public List<GridColumnModel> column_models { get; set; }
        public List<string> column_names { get; set; }
        public List<GridColumnModel> form_field_models { get; set; }
        public JsonResult grid_meta_data { get; set; }

        
        public GridHelper(string controller_name, PropertyInfo[] grid_columns_info, string grid_data_url, int grid_rows_per_page, string grid_title, string grid_metadata_url)
        {
            PopulateSettingsForGrid(controller_name, grid_columns_info, grid_data_url, grid_rows_per_page, grid_title, grid_metadata_url);
        }

        public void PopulateSettingsForGrid(string controller_name, PropertyInfo[] grid_columns_info, string grid_data_url, int grid_rows_per_page, string grid_title, string grid_metadata_url)
        {
            this.grid_data_url = grid_data_url;
            this.grid_rows_per_page = grid_rows_per_page;
            this.grid_title = grid_title;
            this.grid_metadata_url = grid_metadata_url;
            this.controller_name = controller_name;
            // With a site root of "/app/" and controller "Product", this gives
            // "/app/Product/GetAssociationsPossibleValues".
            this.assoc_data_url = PathResolver.GetSiteRoot() + controller_name + "/GetAssociationsPossibleValues";

            column_models = new List<GridColumnModel>();
            column_names = new List<string>();
            foreach (var grid_column in grid_columns_info)
            {
                object[] info_attributes;
                
                info_attributes = grid_column.GetCustomAttributes(typeof(ColumnAttribute), true);
                // Properties without a ColumnAttribute are left out of both lists, so names and
                // models stay the same length and in the same order.
                if (info_attributes.Length == 1)
                {
                    var column_attribute = (ColumnAttribute)info_attributes[0];
                    var db_column_name = grid_column.Name;
                    var model_col_name = StringUtils.HumanizeString(db_column_name);
                    column_names.Add(model_col_name);
                    if (grid_column.PropertyType == typeof(string))
                    {
                        column_models.Add(new GridColumnModel(model_col_name, 90, db_column_name));
                    }
                    else
                    {
                        // String columns get a fixed width of 90; others are sized by their
                        // heading, so a ten-character heading gives 10 * 7 + 7 = 77.
                        column_models.Add(new GridColumnModel(model_col_name, model_col_name.Length * 7 + 7, db_column_name));
                    }
                }
            }

            // A new list holding the same GridColumnModel objects, so adding or removing form
            // fields leaves the grid columns alone.
            form_field_models = new List<GridColumnModel>(column_models);
            UpdateGridMetaData();

            clear_fields_on_new = true;
        }

        public void UpdateGridMetaData()
        {
            var grid_mdata = new JsonResult();
            grid_mdata.Data = new {
                            column_models = this.column_models,
                            column_names = this.column_names,
                            form_field_models = this.form_field_models
                        };
            grid_mdata.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            this.grid_meta_data = grid_mdata;
        }
    }
}
