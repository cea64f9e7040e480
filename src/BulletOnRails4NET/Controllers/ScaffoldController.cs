/*
 * Provides a generic CRUD controller that, by reflection, builds a jqGrid list page, JSON grid
 * data and create, edit and delete actions for any CrudModel type. The constructor gets a
 * repository, reads the model's column-mapped properties, builds a GridHelper from them and stores
 * an id/label query for each foreign key association. Grid requests page and sort the queryable
 * returned by GetModelsForGridRows. Forms are filled through FormHelper.PopulateProperties and
 * saved with SubmitChanges, and a RuleViolationException from saving is turned into field errors
 * or JSON. Derived controllers change behaviour by overriding virtual hooks such as GetPageSize,
 * GetModelsForGridRows and BeforeSaveCreate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Web;
using System.Web.Mvc;
using Suteki.Common.Repositories;
using System.Reflection;
using System.Data.Linq.Mapping;

namespace BulletOnRails4NET.Controllers
{
    /// <summary>
    /// Bundles a model instance with the properties the view renders and, for create forms, the
    /// prebuilt HTML select fields of its foreign keys; CustomFields is null when no association
    /// info is given.
    /// </summary>
    public class CrudViewModel
    {
        public Models.CrudModel DBObject { get; set; }
        public PropertyInfo[] EditableProperties { get; set; }
        public Dictionary<string, string> CustomFields { get; set; }

        public CrudViewModel(Models.CrudModel crud_model, PropertyInfo[] editable_properties)
        {
            this.DBObject = crud_model;
            this.EditableProperties = editable_properties;
            this.CustomFields = null;
        }

        /// <summary>
        /// Writes CurrIdSelected onto the AssociationQueryInfo objects it is given, which in Create
        /// are the controller's own _associations_info list, so they keep the selection of the
        /// latest view model.
        /// </summary>
        public CrudViewModel(Models.CrudModel crud_model, PropertyInfo[] editable_properties, List<AssociationQueryInfo> associations_info)
        {
            this.DBObject = crud_model;
            this.EditableProperties = editable_properties;
            foreach (var assoc_info in associations_info)
            {
                var fk_current_value = crud_model.GetType().GetProperty(assoc_info.FkColumnName).GetValue(crud_model, null);
                // A null foreign key becomes -1, so no option is preselected unless an association
                // id equals -1.
                if (fk_current_value == null)
                    assoc_info.CurrIdSelected = -1;
                else
                    assoc_info.CurrIdSelected = (int)fk_current_value;
            }
            this.CustomFields = AssociationFormHelper.CreateAssociationHTMLFields(associations_info);
        }
    }


    public abstract partial class ScaffoldController<CModelType> : Controller
        where CModelType : Models.CrudModel
    {
        /// <summary>
        /// Shared static instances: every not-found or success reply returns these same objects.
        /// </summary>
        public static JsonResult NotFoundJson = new JsonResult { Data = new { Status = "Not Found" }, JsonRequestBehavior = JsonRequestBehavior.AllowGet };
        public static JsonResult OperationSuccesfulJson = new JsonResult { Data = new { Status = "Operation Succesful" }, JsonRequestBehavior = JsonRequestBehavior.AllowGet };
        /// <summary>
        /// Default rows per grid page; it is read only through GetPageSize, so derived controllers
        /// can change it.
        /// </summary>
        private const int _page_size = 5; 
                
        protected IRepository<CModelType> _db;
        private Type _db_type;
        private ConstructorInfo _model_constructor;
        public GridHelper Grid { get; set; } 
        private Dictionary<string, MethodInfo> _associations_list_getters;
        private List<AssociationQueryInfo> _associations_info;
        private PropertyInfo[] _crud_model_properties;
        protected int _admin_clubber_id = 1;

        /// <summary>
        /// Looks the repository up by the model type's class name, so the factory must have one
        /// registered under that name.
        /// </summary>
        public ScaffoldController()
        {
            _db = (IRepository<CModelType>)RepositoryFactory.GetInstance().GetRepository(typeof(CModelType).Name);
            _db_type = _db.GetType();
            initialize(typeof(CModelType).Name, typeof(CModelType));
        }

        public ScaffoldController(string model_name, IRepository<CModelType> repository)
        {
            _db = repository;
            initialize(typeof(CModelType).Name, typeof(CModelType));
        }

        /// <summary>
        /// Both constructors call this after _db is set. The property list must exist before the
        /// GridHelper is built from it. BuildAssociationsListGetters and AddCustomFields are
        /// virtual and run inside the base constructor, so their overrides run before any derived
        /// constructor body and cannot rely on fields that body sets.
        /// </summary>
        private void initialize(string model_name, Type model_type)
        {
            _db_type = _db.GetType();
            _model_constructor = model_type.GetConstructor(Type.EmptyTypes);
            _crud_model_properties = GetDisplayableModelProperties();
            // For a ProductController, controller_name is "Product", giving grid URLs such as
            // "/Product/GetGridData" at a root site.
            var controller_name = this.GetType().Name.Replace("Controller", "");
            Grid = new GridHelper(
                controller_name,
                _crud_model_properties,
                PathResolver.GetSiteRoot() + controller_name + "/GetGridData",
                GetPageSize(),
                controller_name,
                PathResolver.GetSiteRoot() + controller_name + "/GetGridMetaData"
                );
            BuildAssociationsListGetters();
            AddCustomFields(); // This can be overriden in the child classes
        }

        /// <summary>
        /// 
        /// Allows derived classes to populate the CustomFields member in the CrudModel view.
        /// This allows custom stuff apart from auto generated forms.
        /// 
        /// USAGE: Override in child class if you need to use this.
        /// 
        /// </summary>
        protected virtual void AddCustomFields() { }

        
        /// <summary>
        /// 
        /// Iterates through the fields of the model
        /// and finds the foreign keys (the LINQ association attribute is used to identify them).
        /// For each foreign key found, the label/id pairs of the associated model are queried
        /// and stored together with the foreign key column of the CModelType.
        /// 
        /// -> This is the key point of the whole scaffolding scheme.
        /// 
        /// </summary>
        protected virtual void BuildAssociationsListGetters()
        {
            var modelFields = typeof(CModelType).GetProperties();
            _associations_list_getters = new Dictionary<string, MethodInfo>();
            _associations_info = new List<AssociationQueryInfo>();
            
            foreach (var modelField in modelFields)
            {
                var info_attributes = modelField.GetCustomAttributes(typeof(AssociationAttribute), true);
                if (info_attributes.Length == 1)
                {
                    var association_attribute = (AssociationAttribute)info_attributes[0];
                    // Associations without IsForeignKey set are skipped, so only properties whose
                    // own column holds the key produce a select field.
                    if (association_attribute.IsForeignKey)
                    {
                        // The related repository is found by the association property's type name,
                        // and ThisKey names the foreign key column on CModelType whose values the
                        // stored query supplies.
                        var foreing_model_name = modelField.PropertyType.Name;
                        var associations_query = (Suteki.Common.Repositories.RepositoryFactory.GetInstance().GetRepository(foreing_model_name).GetAllAsIDLabelPairs());
                        _associations_info.Add(new AssociationQueryInfo(association_attribute.ThisKey, associations_query));
                    }
                }
            }
        }

        /// <summary>
        /// 
        /// Reflects on the model type, returns a PropertyInfo[] of those properties
        /// that should be editable throught the views.
        /// Only properties mapped as columns are returned.
        /// 
        /// USAGE: Override in child if you need to use this.
        /// 
        /// </summary>
        /// <returns></returns>
        protected virtual PropertyInfo[] GetDisplayableModelProperties()
        {
            var modelFields = typeof(CModelType).GetProperties();
            object[] info_attributes;
            var list_of_prop_info = new List<PropertyInfo>();
            foreach (var modelField in modelFields)
            {
                info_attributes = modelField.GetCustomAttributes(typeof(ColumnAttribute), true);
                // Properties are kept in GetProperties order, which sets both the grid column
                // order and the order of cell values in GetGridData.
                if (info_attributes.Length == 1)
                {
                    list_of_prop_info.Add(modelField);
                }
            }

            return list_of_prop_info.ToArray();
        }


        // ###############################
        // ENDPOINTS
        // ###############################
        public virtual ActionResult Index()
        {
            return RedirectToAction("List");
        }

        /// <summary>
        /// The rendered list page is cached for 86400 seconds, one day, with one copy for all query
        /// strings.
        /// </summary>
        [OutputCache(Duration=86400, VaryByParam="none")]
        public virtual ActionResult List()
        {
            return View(Grid);
        }

        /// <summary>
        /// Returns the JsonResult that GridHelper built once in initialize; it is not rebuilt per
        /// request.
        /// </summary>
        public virtual ActionResult GetGridMetaData()
        {
            return Grid.grid_meta_data;
        }

        public virtual ActionResult GetAssociationsPossibleValues()
        {
            // Runs every stored association query on each call and maps the foreign key column to
            // its list of id/label pairs; two associations with the same column would make Add
            // throw.
            var assoc_data_mapping = new Dictionary<string, List<Suteki.Common.Repositories.IDLabelPair>>();
            foreach (var assoc_info in _associations_info)
                assoc_data_mapping.Add(assoc_info.FkColumnName, assoc_info.AssociationsListQuery.ToList());
            var assoc_data = new JsonResult();
            assoc_data.Data = assoc_data_mapping;
            assoc_data.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            return assoc_data;
        }

        /// <summary>
        /// 
        /// USAGE: This is the method to be overriden by the child in charge of
        /// selecting the data that will be shown throught the grid.
        /// 
        /// </summary>
        /// <returns></returns>
        public virtual IQueryable<CModelType> GetModelsForGridRows()
        {
            // By default every record is shown; an override filters every grid page and the record
            // count.
            return _db.GetAll();
        }

        public virtual ActionResult GetGridData()
        {
            // jqGrid sends the sort column as sidx, the sort direction as sord and the 1-based
            // page number as page.
            var sidx = this.Request["sidx"];
            var sord = this.Request["sord"];
            // Only "desc" sorts descending; any other or missing value gives an empty suffix,
            // which the dynamic OrderBy treats as ascending.
            if (sord == "desc")
                sord = "descending";
            else
                sord = "";
            // A missing page parameter converts to 0. The 1-based page becomes a 0-based index:
            // "3" gives 2, and 0 or a negative number gives 0.
            var current_page_index = Convert.ToInt32(this.Request["page"]);
            if (current_page_index > 0)
                current_page_index -= 1;
            else
                current_page_index = 0;
            // The requested sort column is used only when it equals the name of a displayable
            // property. Otherwise it is null and the rows keep the order GetModelsForGridRows
            // gives them, so the dynamic OrderBy string is only built from property names.
            var sort_column = this._crud_model_properties.Select(p => p.Name).FirstOrDefault(n => n == sidx);
            IQueryable<CModelType> m_models_ordered_by = this.GetModelsForGridRows();
            if (sort_column != null)
                m_models_ordered_by = m_models_ordered_by.OrderBy(sort_column + " " + sord);
            // With page size 5 and index 2, the query skips 10 and takes 5; each row carries the
            // model id and its displayable values as strings, the shape jqGrid reads as id and
            // cell.
            var model_set_to_send = m_models_ordered_by.Skip<CModelType>(
                                                            current_page_index * GetPageSize()
                                                        ).Take<CModelType>(
                                                            GetPageSize()
                                                        ).Select(
                                                            model => new
                                                            {
                                                                id = model.GetId(),
                                                                cell = model.GetPropertyValuesAsString(this._crud_model_properties)
                                                            }
                                                        ).ToArray();
            // Counts the whole filtered set, not the page, so the grid can show the record total.
            var total_models_count = m_models_ordered_by.Count();
            // For 12 records and page size 5, total is ceiling(2.4) = 3; no records give 0 pages.
            var total_pages = (int)Math.Ceiling((double)total_models_count / (double)GetPageSize());
            var jsonData = new JsonResult();
            jsonData.Data = new
            {
                page = current_page_index + 1,
                records = total_models_count,
                rows = model_set_to_send,
                total = total_pages
            };
            jsonData.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            return jsonData;
        }

        public virtual IQueryable<CModelType> GetRecordsForListView()
        {
            return null;
        }

        /// <summary>
        /// 
        /// USAGE: Change this value by overriding this method in the child.
        /// 
        /// </summary>
        /// <returns></returns>
        public virtual int GetPageSize()
        {
            return _page_size;
        }

        /// <summary>
        /// Renders the NotFound view for an unknown id instead of throwing.
        /// </summary>
        public virtual ActionResult Details(int id)
        {
            var p = _db.GetById(id);
            if (p == null)
                return View("NotFound");

            // Details uses the constructor without association info, so CustomFields stays null.
            return View(new CrudViewModel(p, this.GetDisplayableModelProperties()));
        }

        /// <summary>
        /// 
        /// Before doing the actual creation of the entity, 
        /// this method creates custom fields with the information
        /// of the associations downloaded in the BuildAssociationsListGetters.
        /// 
        /// </summary>
        /// <returns></returns>
        [OutputCache(Duration=86400, VaryByParam="none")]
        public virtual ActionResult Create()
        {
            // Builds an empty model through its parameterless constructor, so the form starts from
            // the model's defaults; with the output cache above, this form and its select options
            // are reused for a day.
            var newModel = (Models.CrudModel)_model_constructor.Invoke(null);
            return View(new CrudViewModel(newModel, GetDisplayableModelProperties(), _associations_info));
        }

        /// <summary>
        /// Hook run after the form values are copied onto a new model and before it is inserted;
        /// returned violations stop the insert, and null counts as none.
        /// </summary>
        protected virtual List<Models.RuleViolation> BeforeSaveCreate(FormCollection formValues, Models.CrudModel model_to_save)
        {
            return null;
        }

        /// <summary>
        /// 
        /// Fills a new model from the form and saves it, then goes on to the list.
        /// With rule violations, the Create view again with the messages and the values typed.
        /// 
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public virtual ActionResult Create(FormCollection formValues)
        {
            var new_model = (CModelType)_model_constructor.Invoke(null);
            var rules_violations = FormHelper.PopulateProperties(new_model, formValues);
            rules_violations.AddRange(BeforeSaveCreate(formValues, new_model) ?? new List<Models.RuleViolation>());
            if (rules_violations.Count == 0)
            {
                try
                {
                    _db.InsertOnSubmit(new_model);
                    _db.SubmitChanges();
                    return RedirectToAction("List");
                }
                catch (Models.RuleViolationException exception)
                {
                    rules_violations.AddRange(exception.RulesViolations);
                }
            }
            // Passing formValues restores the typed values of the failing fields in the
            // re-rendered form.
            this.ModelState.AddRuleViolations(rules_violations, formValues);
            return View(new CrudViewModel(new_model, GetDisplayableModelProperties(), _associations_info));
        }

        /// <summary>
        /// 
        /// I use JSON in READ-EDIT-DELETE (through AJAX) since 
        /// we already have the record set in the browser (so no need to get the list)
        /// 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public virtual JsonResult Edit(int id)
        {
            // Replies with a status only: Not Found for an unknown id, otherwise Operation
            // Succesful.
            var p = _db.GetById(id);
            if (p == null)
                return NotFoundJson;
            return OperationSuccesfulJson;
        }

        [AcceptVerbs(HttpVerbs.Post)]
        public virtual JsonResult Edit(int id, FormCollection formValues)
        {
            var obj = _db.GetById(id);
            if (obj == null)
                return NotFoundJson;

            // The posted values are written onto the loaded record itself, and only SubmitChanges
            // follows, with no insert call.
            var rulesViolations = FormHelper.PopulateProperties(obj, formValues);

            if (rulesViolations.Count == 0)
            {
                try
                {
                    _db.SubmitChanges();
                    return OperationSuccesfulJson;
                }
                catch (Models.RuleViolationException exception)
                {
                    rulesViolations.AddRange(exception.RulesViolations);
                }
            }
            else
            {
                this.ModelState.AddRuleViolations(rulesViolations, formValues);
            }

            // Form violations are also added to model state; violations thrown by SubmitChanges
            // are only returned in the JSON, under Data beside an Error status.
            return new JsonResult { Data = new { Status = "Error", Data = rulesViolations }, JsonRequestBehavior = JsonRequestBehavior.AllowGet };
        }

        public virtual ActionResult EditMultiple(FormCollection formValues)
        {
            // Blank values are dropped, so each selected record keeps its own value for every
            // field the user left empty.
            var filledFormValues = new FormCollection();
            foreach (string key in formValues.Keys)
            {
                if (! StringUtils.IsBlank(formValues[key]))
                    filledFormValues[key] = formValues[key];
            }
            // ids_to_change is a comma-separated list such as "3,8,x"; entries that do not parse
            // as integers, like x, are skipped without a result.
            var idsChangeLiteral = formValues["ids_to_change"];
            var idSet = idsChangeLiteral.Split(',');
            var saveResultSet = new List<Object>();
            var has_violations = false;
            foreach(string id_str in idSet)
            {
                int id;
                if(int.TryParse(id_str, out id))
                {
                    var p = _db.GetById(id);
                    if (p == null)
                    {

                        // An unknown id is reported in its own result entry and does not stop the
                        // batch.
                        Models.RuleViolation[] vio = { new Models.RuleViolation("ID Not Found") };
                        saveResultSet.Add(new { id_of = id, result = vio });
                    }
                    else
                    {
                        var rulesViolations = FormHelper.PopulateProperties(p, filledFormValues);
                        // One record with violations leaves has_violations true, and then nothing
                        // in the batch is saved, though every result is still returned.
                        has_violations |= rulesViolations.Count > 0;
                        saveResultSet.Add(new { id_of = id, result = rulesViolations });                        
                    }
                }
            }
            try
            {
                if (!has_violations)
                    _db.SubmitChanges();
            }
            catch (Models.RuleViolationException exception)
            {
                // Violations thrown while saving replace the per-record results with a single
                // Error reply.
                return new JsonResult { Data = new { Status = "Error", Data = exception.RulesViolations }, JsonRequestBehavior = JsonRequestBehavior.AllowGet };
            }

            var results = new JsonResult();
            results.Data = new { Status = "Batch Results", Data = saveResultSet }; 
            results.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            return results;
        }

        /// <summary>
        /// 
        /// Deletes the records whose comma-separated ids jqGrid posts as "id".
        /// Deletes nothing when one of them is not found.
        /// 
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        public virtual ActionResult Delete()
        {
            var models_to_delete = new List<CModelType>();
            // All ids are checked before anything is deleted: "4,9" deletes both only if both
            // exist. A missing id parameter splits to a single empty string, which fails to parse
            // and gives Not Found.
            foreach (string id_str in (this.Request["id"] ?? "").Split(','))
            {
                int id;
                var p = int.TryParse(id_str, out id) ? _db.GetById(id) : null;
                if (p == null)
                    return NotFoundJson;
                models_to_delete.Add(p);
            }
            // Deletions are only queued per record; the single SubmitChanges call after them
            // removes them together.
            models_to_delete.ForEach(_db.DeleteOnSubmit);
            _db.SubmitChanges();
            return OperationSuccesfulJson;
        }

    }
}
