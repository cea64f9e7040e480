/*
 * Carries each foreign key's column name and id/label query from ScaffoldController to the form,
 * and turns them into HTML select fields. CrudViewModel sets CurrIdSelected on each
 * AssociationQueryInfo from the model being shown, then calls CreateAssociationHTMLFields. That
 * method runs every query and marks the matching option as selected.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BulletOnRails4NET.Controllers
{
    public class AssociationQueryInfo
    {
        public IQueryable<Suteki.Common.Repositories.IDLabelPair> AssociationsListQuery { get; set; }
        public string FkColumnName { get; set; }
        /// <summary>
        /// Id of the option to preselect; it stays 0 until CrudViewModel assigns it, and -1 stands
        /// for a null foreign key.
        /// </summary>
        public int CurrIdSelected { get; set; }

        public AssociationQueryInfo(string fk_column_name, IQueryable<Suteki.Common.Repositories.IDLabelPair> associations_list_query)
        {
            this.AssociationsListQuery = associations_list_query;
            this.FkColumnName = fk_column_name;
        }
    }

    public class AssociationFormHelper
    {
        /// <summary>
        /// 
        /// Uses the association info gotten from BuildAssociationsListGetters of the ScaffoldController
        /// to create a html field in the view.
        /// 
        /// </summary>
        /// <param name="associations_info">The association info which was gatherd by the ScaffoldController Base class.</param>
        /// <returns>A dictionary mapping each foreign key column to its html select field.</returns>
        public static Dictionary<string, string> CreateAssociationHTMLFields(List<AssociationQueryInfo> associations_info)
        {
            var assoc_data_mapping = new Dictionary<string, string>();
            foreach (var assoc_info in associations_info)
            {
                var wr = new StringBuilder("<p><label for=\"");
                wr.Append(assoc_info.FkColumnName);
                wr.Append("\">");
                wr.Append(StringUtils.HumanizeString(assoc_info.FkColumnName));
                wr.Append("</label>");
                // The select uses the foreign key column as id and name, so the chosen id is
                // posted under that column's name.
                wr.Append("<select id=\"" + assoc_info.FkColumnName + "\" name=\"" + assoc_info.FkColumnName + "\">");
                var key_values = assoc_info.AssociationsListQuery
                                           .ToList()
                                           .Select( c => new { id=c.ID, label=c.Label} );
                foreach (var p in key_values)
                {
                    wr.AppendLine("<option value=\"");
                    wr.Append(p.id);
                    // For pairs (1, Books) and (2, Toys) with CurrIdSelected 2, only the Toys
                    // option is marked selected.
                    if (p.id == assoc_info.CurrIdSelected)
                        wr.Append("\" selected=\"selected\" >");
                    else
                        wr.Append("\" >");
                    wr.Append(System.Web.HttpUtility.HtmlEncode(p.label));
                    wr.Append("</option>");
                }
                wr.Append("</select>");
                wr.Append("</p>");
                // Keyed by column name, so two entries with the same FkColumnName make
                // Dictionary.Add throw.
                assoc_data_mapping.Add(assoc_info.FkColumnName, wr.ToString());
            }
            return assoc_data_mapping;
        }
    }

}
